/*
 * Base for connectivity sources that holds the current NetworkAccess and leaves ConnectionProfiles
 * to subclasses. Subclasses raise ConnectivityChanged through OnConnectivityChanged. Disposal
 * follows the standard pattern, and a flag turns repeated calls into no-ops.
 */
using Microsoft.Maui.Networking;
using System;
using System.Collections.Generic;

namespace LannoDor.PlatformIntegrations.Connectivity
{
    public abstract class BaseConnectivity : IConnectivity, IDisposable
    {
        public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;
        public NetworkAccess NetworkAccess { get; protected set; }
        public abstract IEnumerable<ConnectionProfile> ConnectionProfiles { get; }


        protected virtual void OnConnectivityChanged(ConnectivityChangedEventArgs e) =>
            ConnectivityChanged?.Invoke(this, e);

        bool disposed;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~BaseConnectivity() => Dispose(false);

        /// <summary>
        /// Subclasses override this, call the base first, then release their own resources when
        /// disposing is true; the finalizer passes false.
        /// </summary>
        public virtual void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            disposed = true;
        }
    }
}
