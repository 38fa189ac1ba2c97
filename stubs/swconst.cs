// Stand-in for the CAD host's constants (SolidWorks.Interop.swconst): only the values the add-in uses.
namespace SolidWorks.Interop.swconst
{
    public enum swDocumentTypes_e { swDocPART = 1, swDocASSEMBLY = 2, swDocDRAWING = 3 }

    public enum swDocTemplateTypes_e
    {
        swDocTemplateTypePART = 1, swDocTemplateTypeASSEMBLY = 2, swDocTemplateTypeDRAWING = 4, swDocTemplateTypeINPROCESS = 8
    }

    public enum swSelectType_e { swSelCOMPONENTS = 20 }

    public enum swCommandItemType_e { swMenuItem = 1, swToolbarItem = 2 }

    public enum swComponentSuppressionState_e { swComponentFullyResolved = 2, swComponentResolved = 3 }

    public enum swCustomInfoType_e { swCustomInfoText = 30 }

    public enum swFileSaveTypes_e { swFileSaveAs = 2, swFileSaveAsCopy = 3, swFileSaveAsCopyAndOpen = 4 }

    public enum swOpenDocOptions_e { swOpenDocOptions_Silent = 1 }

    public enum swSaveAsOptions_e { swSaveAsOptions_Silent = 1 }

    public enum swSaveAsVersion_e { swSaveAsCurrentVersion = 0 }
}
