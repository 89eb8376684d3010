using System;

namespace LannoDor.Core.ViewModels
{
    /// <summary>
    /// A web page (the admin web portal) shown in the app's own browser window.
    /// </summary>
    public class EmbeddedWebBrowserViewModel : BaseViewModel
    {
        private string _startUrl;

        /// <summary>
        /// Set once: the browser window is built for it.
        /// </summary>
        public Guid? CacheId { get; set; }

        /// <summary>
        /// Changing it navigates the open window.
        /// </summary>
        public string StartUrl
        {
            get => _startUrl;
            set => SetProperty(ref _startUrl, value);
        }
    }
}
