using System.Reflection;

namespace SettingsStore
{
    /// <summary>The default for settings left empty: the add-in's assembly name.</summary>
    internal static class DefaultValueProvider
    {
        internal static string GetAssemblyName()
        {
            return Assembly.GetExecutingAssembly().GetName().Name;
        }
    }
}
