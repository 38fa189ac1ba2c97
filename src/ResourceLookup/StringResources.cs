// Stand-in for the hidden string table (see README): it decodes nothing.
using System.Globalization;

namespace ResourceLookup
{
    /// <summary>
    /// Stand-in for the hidden string table: the program's own strings are kept behind numbers and are
    /// not decoded here. Each lookup answers with the number itself as text.
    /// </summary>
    internal static class StringResources
    {
        internal static string GetString(int id)
        {
            return id.ToString(CultureInfo.InvariantCulture);
        }
    }
}
