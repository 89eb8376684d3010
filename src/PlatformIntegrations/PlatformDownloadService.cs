/*
 * Adapts the platform download contract to a single in-process Session. CreateSession builds the
 * session through the MvvmCross container, and the queue, start, suspend and cancel calls forward
 * to it. EndSession cancels the session and drops the reference. The forwarding methods
 * dereference the session, so CreateSession must come first, and calling CreateSession again
 * without EndSession throws.
 */
using MvvmCross;
using LannoDor.Client.Entities;
using LannoDor.Core.Interfaces;
using LannoDor.Core.PlatformIntegrations;
using LannoDor.Core.Services;
using LannoDor.Logging;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LannoDor.PlatformIntegrations
{
    public class PlatformDownloadService : IPlatformDownloadService
    {
        /// <summary>
        /// Raises the process-wide ServicePointManager connection limit, which caps concurrent HTTP
        /// connections per host for WebClient, so several downloads to one server can run at once.
        /// </summary>
        static PlatformDownloadService()
        {
            // https://forums.autodesk.com/t5/vault-forum/vault-explorer-freezes-web-client-have-to-manually-kill/m-p/10830127
            System.Net.ServicePointManager.DefaultConnectionLimit = 50;
        }

        private Session _session;
        private readonly IAccountService _accountService;
        private readonly ILogger _logger;

        public PlatformDownloadService(IAccountService accountService, ILoggerFactory loggerFactory)
        {
            _accountService = accountService;
            _logger = loggerFactory.GetLogger<PlatformDownloadService>();
        }

        public void CreateSession()
        {
            if (_session is not null)
            {
                throw new Exception("Session already exists. You need to end existing session before creating a new one");
            }

            _logger.Debug("Create download session");
            _session = Mvx.IoCProvider.IoCConstruct<Session>();
        }

        public void EndSession()
        {
            if (_session is null)
            {
                return;
            }

            _logger.Debug("End download session");
            // Cancel stops running work and clears the queue before the reference is dropped.
            _session.Cancel();
            _session = null;
        }

        public Task QueueFileToDownload(string url, Guid documentId, Account account = null)
        {
            // Without an explicit account, the account service's current Account is used.
            _session.AddNewDownloadTask(account ?? _accountService.Account, url, documentId);
            _logger.Debug("Document {0} queued for download with url {1}", documentId, url);
            // Queuing is synchronous; the completed task only satisfies the async interface.
            return Task.CompletedTask;
        }

        public Task StartOrResumeSession()
        {
            _logger.Debug("Start or resume downloads");
            _session.Start();
            return Task.CompletedTask;
        }

        public Task SuspendSession()
        {
            _logger.Debug("Suspend downloads");
            _session.Suspend();
            return Task.CompletedTask;
        }

        public async Task CancelDownload(Guid documentId)
        {
            await _session.RemoveDownloadTasks([documentId]);
            _logger.Debug("Document {0} removed from download queue", documentId);
        }

        public async Task CancelDownload(IEnumerable<Guid> documentIds)
        {
            // Materialized once so the same ids are passed to the session and counted for the log.
            var ids = documentIds.ToArray();
            await _session.RemoveDownloadTasks(ids);
            _logger.Debug("Removed {0} documents from download queue", ids.Length);
        }

        public Task<bool> ShouldRestartDownload()
        {
            // awlays restart the queued downloads
            return Task.FromResult(true);
        }
    }
}
