using System;

namespace LannoDor.Core.Services.Entities
{
    /// <summary>
    /// A file the user picked, read into memory.
    /// </summary>
    public class OpenFileResult
    {
        public string FileName { get; set; }

        public byte[] Data { get; set; }

        public DateTimeOffset TakenOn { get; set; }
    }
}
