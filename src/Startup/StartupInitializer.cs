// Stand-in for the protection runtime's start-up hook (see README).
namespace Startup
{
    /// <summary>
    /// Stand-in for the protection runtime's start-up hook, which prepares the hidden strings. Nothing
    /// is decoded here (see ResourceLookup.StringResources), so there is nothing to prepare.
    /// </summary>
    internal static class StartupInitializer
    {
        internal static void Initialize()
        {
        }
    }
}
