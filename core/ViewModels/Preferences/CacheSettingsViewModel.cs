/*
 * Shows how much space the download cache takes and edits its size limit through a preferences
 * item backed by PreferencesService. The size is read once at construction and read again only
 * after a clear. The clear itself runs on a thread-pool thread.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using LannoDor.Client.Entities;
using LannoDor.Core.DownloadCacheEx;
using LannoDor.Core.Services;

namespace LannoDor.Core.ViewModels.Preferences
{
    /// <summary>
    /// The space the download cache takes, its size limit, and clearing it.
    /// </summary>
    public class CacheSettingsViewModel : BaseViewModel
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly ILannoDorFileDownloadCache _cache;
        private long _cacheSize;

        public CacheSettingsViewModel(IMvxNavigationService navigationService, ILannoDorFileDownloadCache cache, PreferencesService preferences)
        {
            _navigationService = navigationService;
            _cache = cache;
            // Written to the field rather than the property, so no change notification is raised
            // during construction.
            _cacheSize = cache.GetCacheSize();

            // The callback writes the new value, cast to int, back to the preferences as
            // gigabytes. The bounds come from PreferencesService.
            CacheLimit = new PreferencesItem(
                value => preferences.CacheLimitGb = (int)value,
                value: preferences.CacheLimitGb,
                minimum: PreferencesService.MinCacheLimitGb,
                maximum: PreferencesService.MaxCacheLimitGb);
            ClearCacheCommand = new MvxAsyncCommand(ClearCache);
            CloseCommand = new MvxAsyncCommand(() => _navigationService.Close(this));
        }

        /// <summary>
        /// In bytes.
        /// </summary>
        public long CacheSize
        {
            get => _cacheSize;
            private set
            {
                // CacheSizeText is derived from CacheSize, so its change must be raised by hand
                // here too.
                SetProperty(ref _cacheSize, value);
                RaisePropertyChanged(nameof(CacheSizeText));
            }
        }

        /// <summary>
        /// Divides by 1048576 (1024 × 1024) and shows at most one decimal. For example, 5,767,168
        /// bytes gives "5.5 MB".
        /// </summary>
        public string CacheSizeText => $"{CacheSize / 1048576.0:0.#} MB";

        /// <summary>
        /// In GB.
        /// </summary>
        public PreferencesItem CacheLimit { get; }

        public MvxAsyncCommand ClearCacheCommand { get; }

        public MvxAsyncCommand CloseCommand { get; }

        private async Task ClearCache()
        {
            // The size is re-read after the clear rather than set to zero, so whatever the cache
            // still holds is shown.
            await Task.Run(_cache.Clear);
            CacheSize = _cache.GetCacheSize();
        }
    }
}
