using LannoDor.Core.PlatformIntegrations;
using LannoDor.Logging;
using System;
using System.IO;
using System.Linq;

namespace LannoDor.PlatformIntegrations
{
    internal class StorageLocationService : IStorageLocationService
    {
        private const string OldApplicationRootFolderName = "Contoso Plans";
        private const string ApplicationRootFolderName = "Northwind Site Docs";

        /// <summary>
        /// Migration is attempted on every call. The legacy folder is returned only while it exists
        /// and the new folder does not.
        /// </summary>
        public string GetPersistentDataPath()
        {
            var localFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            var legacyDataPath = Path.Combine(localFolder, OldApplicationRootFolderName);
            var dataPath = Path.Combine(localFolder, ApplicationRootFolderName);
            TryMoveLegacyDataPath(legacyDataPath, dataPath);
            if (Directory.Exists(dataPath)) return dataPath;
            // In some cases migration might fail. 
            return Directory.Exists(legacyDataPath) ? legacyDataPath : dataPath;
        }

        private void TryMoveLegacyDataPath(string legacyDataPath, string dataPath)
        {
            // Fast way is used to detect if legacy data path exists.
            // More correct way to use a File.Exist with path combined with file name.
            // This check is needed to avoid moving files when user only have viewed documents from mobile and has no other data

            if (!Directory.Exists(legacyDataPath)) return;
            try
            {
                // Fails with an IOException if the destination already exists. In that case both
                // folders remain and the new one is used.
                Directory.Move(legacyDataPath, dataPath);
            }
            catch
            {
                // We don't want to fail if we can't move the directory
                // Service should use legacyDataPath if it exists and dataPath does not exist
            }
        }

        /// <summary>
        /// Cache and external data share the persistent folder.
        /// </summary>
        public string GetCacheDataPath()
        {
            return GetPersistentDataPath();
        }
        public string GetExternalDataPath()
        {
            return GetPersistentDataPath();
        }
        public ulong GetAvailableSpace(string path)
        {
            // Prefix match on drive roots, e.g. "C:\Data" matches "C:\". A path matching no drive
            // reports 0 bytes.
            var drive = DriveInfo.GetDrives().FirstOrDefault(drive => path.StartsWith(drive.Name));
            if (drive is null)
            {
                return 0;
            }

            return (ulong)drive.AvailableFreeSpace;
        }
    }
}
