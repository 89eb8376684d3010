using System;

namespace LannoDor.Core.PlatformIntegrations
{
    /// <summary>
    /// Busy indicator and loading overlay; disposing the result of Show removes what it showed.
    /// </summary>
    public interface ILoadingOverlay
    {
        IDisposable Show(bool showStatusBar = true, bool showOverlay = false, string text = "", bool showStatus = false);

        /// <summary>
        /// Updates the status line of an overlay shown with showStatus.
        /// </summary>
        void UpdateText(string text);
    }
}
