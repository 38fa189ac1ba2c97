using SolidWorks.Interop.sldworks;

namespace ZalneVel
{
    /// <summary>
    /// Tracks an open drawing until it closes.
    /// </summary>
    public class DrawingEventHandler : DocumentEventHandler
    {
        DrawingDoc doc;

        public DrawingEventHandler(ModelDoc2 modDoc, SwAddin513 addin) : base(modDoc, addin)
        {
            doc = (DrawingDoc)modDoc;
        }

        public override bool AttachEventHandlers()
        {
            // Only the destroy notice is handled, so attaching always succeeds.
            doc.DestroyNotify += OnDestroy;
            return true;
        }

        public override bool DetachEventHandlers()
        {
            doc.DestroyNotify -= OnDestroy;
            return base.DetachEventHandlers();
        }

        public int OnDestroy()
        {
            // Unsubscribes once the drawing is destroyed, so no more events reach this handler.
            DetachEventHandlers();
            return 0;
        }
    }
}
