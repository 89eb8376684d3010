using System;
using System.IO;

namespace LannoDor.Core.Extensions
{
    public static class StringExtensions
    {
        public static bool FileExists(this string path) => File.Exists(path);

        /// <summary>
        /// Judged by the file extension (.jpg or .jpeg, any case).
        /// </summary>
        public static bool IsJpeg(this string path)
        {
            var extension = Path.GetExtension(path);
            return extension.Equals(".jpg", StringComparison.OrdinalIgnoreCase) || extension.Equals(".jpeg", StringComparison.OrdinalIgnoreCase);
        }
    }
}
