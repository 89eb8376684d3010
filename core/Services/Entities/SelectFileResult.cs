namespace LannoDor.Core.Services.Entities
{
    /// <summary>
    /// A file the user picked, described but not read.
    /// </summary>
    public class SelectFileResult
    {
        public string Filename { get; set; }

        public string FullPath { get; set; }

        public string Extension { get; set; }

        public long Size { get; set; }
    }
}
