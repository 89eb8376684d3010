using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LannoDor.Client.Entities;

namespace LannoDor.Core.PlatformIntegrations
{
    /// <summary>
    /// Background downloads of document files for offline use, run in one session at a time.
    /// </summary>
    public interface IPlatformDownloadService
    {
        void CreateSession();

        void EndSession();

        /// <summary>
        /// A null account means the signed-in account.
        /// </summary>
        Task QueueFileToDownload(string url, Guid documentId, Account account = null);

        Task StartOrResumeSession();

        Task SuspendSession();

        Task CancelDownload(Guid documentId);

        Task CancelDownload(IEnumerable<Guid> documentIds);

        Task<bool> ShouldRestartDownload();
    }
}
