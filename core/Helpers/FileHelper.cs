using System.IO;

namespace LannoDor.Core.Helpers
{
    public static class FileHelper
    {
        /// <summary>
        /// The path itself when nothing exists there, else the first free "name (n).ext" beside it.
        /// </summary>
        public static string GetUniqueFilename(string path)
        {
            var directory = Path.GetDirectoryName(path) ?? string.Empty;
            var name = Path.GetFileNameWithoutExtension(path);
            var extension = Path.GetExtension(path);
            var candidate = path;
            for (var n = 1; File.Exists(candidate) || Directory.Exists(candidate); n++)
                candidate = Path.Combine(directory, $"{name} ({n}){extension}");

            return candidate;
        }
    }
}
