using System.Globalization;
using LannoDor.Core.PlatformIntegrations;
using MvvmCross;
using MvvmCross.Localization;
using MvvmCross.Plugin.ResxLocalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LannoDor.Core.Services
{
    /// <summary>
    /// The preferences of this machine, kept in preferences.json in the data folder; they outlive
    /// sign-out.
    /// </summary>
    public class PreferencesService
    {
        public const int MinCacheLimitGb = 1;
        public const int MaxCacheLimitGb = 50;

        private readonly string _path;
        private readonly object _lock = new();
        private readonly JObject _values;

        public PreferencesService(IStorageLocationService storageLocationService)
        {
            _path = Path.Combine(storageLocationService.GetPersistentDataPath(), "preferences.json");
            _values = File.Exists(_path) ? JObject.Parse(File.ReadAllText(_path)) : new JObject();
        }

        /// <summary>
        /// The languages Strings.resx is translated to.
        /// </summary>
        public static IReadOnlyList<CultureInfo> Languages { get; } = [new("en"), new("fr")];

        /// <summary>
        /// The chosen language, or null for the system's.
        /// </summary>
        public string Language
        {
            get => Get<string>(nameof(Language), null);
            set => Set(nameof(Language), value);
        }

        public bool AutomaticTimeZone
        {
            get => Get(nameof(AutomaticTimeZone), true);
            set => Set(nameof(AutomaticTimeZone), value);
        }

        public string TimeZoneId
        {
            get => Get<string>(nameof(TimeZoneId), null);
            set => Set(nameof(TimeZoneId), value);
        }

        /// <summary>
        /// The computer's time zone, unless one was chosen and the automatic time zone is off.
        /// </summary>
        public TimeZoneInfo TimeZone =>
            !AutomaticTimeZone && TimeZoneId != null && TimeZoneInfo.TryFindSystemTimeZoneById(TimeZoneId, out var zone) ? zone : TimeZoneInfo.Local;

        /// <summary>
        /// A time as the app shows it: in TimeZone. Every time shown goes through here.
        /// </summary>
        public DateTime ShownTime(DateTimeOffset time) => TimeZoneInfo.ConvertTime(time, TimeZone).DateTime;

        /// <summary>
        /// The download cache deletes its least recently used files past this size.
        /// </summary>
        public int CacheLimitGb
        {
            get => Math.Clamp(Get(nameof(CacheLimitGb), MinCacheLimitGb), MinCacheLimitGb, MaxCacheLimitGb);
            set => Set(nameof(CacheLimitGb), Math.Clamp(value, MinCacheLimitGb, MaxCacheLimitGb));
        }

        public CultureInfo CurrentLanguage =>
            Languages.FirstOrDefault(l => l.Name == Language)
            ?? Languages.FirstOrDefault(l => l.TwoLetterISOLanguageName == CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
            ?? Languages[0];

        /// <summary>
        /// Stores the language and makes the texts (language binder and Strings) use it.
        /// </summary>
        public void SetLanguage(CultureInfo language)
        {
            Language = language.Name;
            ApplyLanguage();
        }

        public void ApplyLanguage()
        {
            var language = CurrentLanguage;
            Strings.Culture = language;
            if (Mvx.IoCProvider.TryResolve<IMvxTextProvider>(out var textProvider) && textProvider is MvxResxTextProvider resxTextProvider)
            {
                resxTextProvider.CurrentLanguage = language;
            }
        }

        private T Get<T>(string key, T defaultValue)
        {
            lock (_lock)
            {
                return _values.TryGetValue(key, out var value) ? value.ToObject<T>() : defaultValue;
            }
        }

        private void Set<T>(string key, T value)
        {
            lock (_lock)
            {
                _values[key] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
                Directory.CreateDirectory(Path.GetDirectoryName(_path)!);
                File.WriteAllText(_path, _values.ToString(Formatting.Indented));
            }
        }
    }
}
