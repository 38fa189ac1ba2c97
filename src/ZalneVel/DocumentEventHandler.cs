using SolidWorks.Interop.sldworks;

namespace ZalneVel
{
    /// <summary>
    /// Base of the handlers the add-in keeps for each open document (SwAddin513.openDocs).
    /// </summary>
    public class DocumentEventHandler
    {
        protected ISldWorks iSwApp;
        protected ModelDoc2 document;
        protected SwAddin513 userAddin;

        public DocumentEventHandler(ModelDoc2 modDoc, SwAddin513 addin)
        {
            document = modDoc;
            userAddin = addin;
            iSwApp = addin.SwApp;
        }

        public virtual bool AttachEventHandlers()
        {
            return true;
        }

        /// <summary>Closes a drawing the handler opened for a save-as, if it holds one, and drops it.</summary>
        protected static void CloseDrawing(ref ModelDoc2 drawing)
        {
            if (drawing != null)
            {
                SwAddin513.iswapp2.CloseDoc(drawing.GetPathName());
                drawing = null;
            }
        }

        /// <summary>
        /// Takes the document out of the add-in's table; overrides unhook their events first.
        /// </summary>
        public virtual bool DetachEventHandlers()
        {
            userAddin.DetachModelEventHandler(document);
            return true;
        }
    }
}
