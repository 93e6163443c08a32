// Stands in for LordeVan.Utilities.General.ZipUtility of the maker's utility library (not published):
// collects files and returns them as one zip archive.
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace LordeVan.Utilities.General
{
    public class ZipUtility
    {
        private readonly List<KeyValuePair<string, byte[]>> files = new List<KeyValuePair<string, byte[]>>();

        public void AddFile(string fileName, byte[] data)
        {
            files.Add(new KeyValuePair<string, byte[]>(fileName, data ?? new byte[0]));
        }

        /// <summary>The zip archive of the files added, as a byte[].</summary>
        public void SaveZip(out object zipFile)
        {
            using (var stream = new MemoryStream())
            {
                using (var archive = new ZipArchive(stream, ZipArchiveMode.Create, true))
                {
                    foreach (KeyValuePair<string, byte[]> file in files)
                    {
                        using (Stream entry = archive.CreateEntry(file.Key).Open())
                            entry.Write(file.Value, 0, file.Value.Length);
                    }
                }
                zipFile = stream.ToArray();
            }
        }
    }
}
