/*
 * Reports whether the platform says the device has internet access, either as a value now or as a
 * stream of changes.
 */
using System.Reactive.Linq;
using Microsoft.Maui.Networking;

namespace LannoDor.Core.Services
{
    /// <summary>
    /// Connected means internet access as the platform's IConnectivity reports it.
    /// </summary>
    public class ConnectivityService : IConnectivityService
    {
        private readonly IConnectivity _connectivity;

        public ConnectivityService(IConnectivity connectivity)
        {
            _connectivity = connectivity;
        }

        /// <summary>
        /// Other access levels, such as ConstrainedInternet or Local, count as not connected.
        /// </summary>
        public bool IsConnected => _connectivity.NetworkAccess == NetworkAccess.Internet;

        /// <summary>
        /// Attaches to ConnectivityChanged only while subscribed and emits nothing until the first
        /// change. Repeats are dropped, e.g. wifi to cellular that stays Internet.
        /// </summary>
        public IObservable<bool> ObserveIsConnected() =>
            Observable.FromEventPattern<ConnectivityChangedEventArgs>(
                    h => _connectivity.ConnectivityChanged += h,
                    h => _connectivity.ConnectivityChanged -= h)
                .Select(e => e.EventArgs.NetworkAccess == NetworkAccess.Internet)
                .DistinctUntilChanged();
    }
}
