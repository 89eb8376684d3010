/*
 * Lets code read and switch the app's developer mode on or off.
 */
namespace LannoDor.Core.Services
{
    public interface IFeatureService
    {
        bool IsDeveloperMode { get; }

        void SetDeveloperMode(bool enabled);
    }
}
