using System;

namespace LannoDor.Core.PlatformIntegrations
{
    /// <summary>
    /// A photo taken with the camera or picked from a file.
    /// </summary>
    public class TakeOrSelectPhotoResult
    {
        public byte[] PhotoBytes { get; set; }

        public bool IsFromCamera { get; set; }

        /// <summary>
        /// The user asked to edit the photo before it is saved.
        /// </summary>
        public bool ShouldEdit { get; set; }

        public DateTimeOffset TakenOn { get; set; }

        public string OriginalFileName { get; set; }

        public string Path { get; set; }
    }
}
