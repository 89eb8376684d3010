using System;
using System.IO;
using System.IO.Compression;

namespace LannoDor.Core.Helpers
{
    public static class ArchiveHelpers
    {
        /// <summary>
        /// Reads an entry of a zip file named by a path through the archive, such as
        /// "C:\data\pages.zip/folder/page1.png"; null when the path names no zip or no such entry.
        /// The entry is copied into memory, so the archive is closed on return.
        /// </summary>
        public static Stream GetStreamEntryInZip(string urlPath)
        {
            var index = urlPath.IndexOf(".zip", StringComparison.OrdinalIgnoreCase);
            if (index < 0 || index + 5 >= urlPath.Length || urlPath[index + 4] is not ('/' or '\\'))
                return null;

            var archivePath = urlPath[..(index + 4)];
            var entryName = urlPath[(index + 5)..].Replace('\\', '/');
            using var archive = ZipFile.OpenRead(archivePath);
            var entry = archive.GetEntry(entryName);
            if (entry is null)
                return null;

            var memory = new MemoryStream();
            using (var entryStream = entry.Open())
                entryStream.CopyTo(memory);

            memory.Position = 0;
            return memory;
        }
    }
}
