// Stand-in for the CAD host's add-in interface (SolidWorks.Interop.swpublished).
namespace SolidWorks.Interop.swpublished
{
    /// <summary>What the host calls on an add-in when it loads and unloads it.</summary>
    public interface ISwAddin
    {
        bool ConnectToSW(object ThisSW, int Cookie);

        bool DisconnectFromSW();
    }
}
