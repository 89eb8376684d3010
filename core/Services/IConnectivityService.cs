namespace LannoDor.Core.Services
{
    public interface IConnectivityService
    {
        bool IsConnected { get; }

        /// <summary>
        /// Emits on each change of IsConnected (not the current value).
        /// </summary>
        IObservable<bool> ObserveIsConnected();
    }
}
