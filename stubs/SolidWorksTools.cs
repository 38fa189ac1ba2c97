// Stand-in for the CAD host's add-in helper library (SolidWorksTools, SolidWorksTools.File).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace SolidWorksTools
{
    /// <summary>Description, title and start-up flag that the installer writes into the registry.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class SwAddinAttribute : Attribute
    {
        public string Description { get; set; }

        public string Title { get; set; }

        public bool LoadAtStartup { get; set; }
    }
}

namespace SolidWorksTools.File
{
    /// <summary>Writes bitmaps embedded in an assembly to files the host can load; Dispose deletes them.</summary>
    public class BitmapHandler : IDisposable
    {
        private readonly List<string> files = new List<string>();

        public object CreateFileFromResourceBitmap(string resourceName, Assembly assembly)
        {
            using (Stream resource = assembly.GetManifestResourceStream(resourceName))
            {
                if (resource == null)
                {
                    return "";
                }
                string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + "_" + resourceName);
                using (FileStream file = System.IO.File.Create(path))
                {
                    resource.CopyTo(file);
                }
                files.Add(path);
                return path;
            }
        }

        public void Dispose()
        {
            foreach (string path in files)
            {
                System.IO.File.Delete(path);
            }
            files.Clear();
        }
    }
}
