// Stand-in for ComponentOne's C1.C1Zip (not served by NuGet): the members the program calls,
// over System.IO.Compression.
using System.IO;
using System.IO.Compression;

namespace C1.C1Zip
{
    public class C1ZipFile
    {
        readonly ZipArchive mZip;

        public C1ZipFile(string fileName)
        {
            mZip = ZipFile.OpenRead(fileName);
            Entries = new C1ZipEntryCollection(mZip);
        }

        public C1ZipEntryCollection Entries { get; }

        public void Close()
        {
            mZip.Dispose();
        }
    }

    public class C1ZipEntryCollection
    {
        readonly ZipArchive mZip;

        internal C1ZipEntryCollection(ZipArchive zip)
        {
            mZip = zip;
        }

        /// <summary>Extracts every entry into the folder, overwriting, with the entries' time stamps.</summary>
        public void ExtractFolder(string path)
        {
            foreach (ZipArchiveEntry entry in mZip.Entries)
            {
                string dest = Path.Combine(path, entry.FullName);
                if (entry.FullName.EndsWith("/"))
                {
                    Directory.CreateDirectory(dest);
                    continue;
                }
                Directory.CreateDirectory(Path.GetDirectoryName(dest));
                entry.ExtractToFile(dest, true);
            }
        }
    }
}
