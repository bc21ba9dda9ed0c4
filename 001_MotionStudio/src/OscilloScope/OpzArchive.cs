using System;
using System.IO;
using System.IO.Compression;

namespace MotionStudio.OscilloScope
{
    /// <summary>
    /// An .opz project archive: a zip file whose entries are the project's files.
    /// </summary>
    public class OpzArchive : IDisposable
    {
        private readonly ZipArchive archive;

        /// <summary>
        /// Opens the archive for reading, or creates a new one when create is true.
        /// </summary>
        public OpzArchive(string path, bool create)
        {
            this.archive = create ? ZipFile.Open(path, ZipArchiveMode.Create) : ZipFile.OpenRead(path);
        }

        /// <summary>
        /// Writes the named entry to destinationPath, replacing a file there.
        /// </summary>
        public void Extract(string destinationPath, string entryName)
        {
            var entry = this.archive.GetEntry(entryName);
            if (entry == null)
            {
                throw new FileNotFoundException(string.Format("The archive has no entry '{0}'.", entryName), entryName);
            }

            entry.ExtractToFile(destinationPath, true);
        }

        public void Dispose()
        {
            this.archive.Dispose();
        }
    }
}
