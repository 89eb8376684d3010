namespace LannoDor.Core.Services
{
    /// <summary>
    /// Developer mode lasts for the run of the app.
    /// </summary>
    public class FeatureService : IFeatureService
    {
        public bool IsDeveloperMode { get; private set; }

        public void SetDeveloperMode(bool enabled)
        {
            IsDeveloperMode = enabled;
        }
    }
}
