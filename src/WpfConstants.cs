/*
 * Shared WPF constants: zoom step factors, download and update timings, embedded font families and
 * fade opacity values.
 */
using System;
using System.Windows.Media;

namespace LannoDor
{
    internal static class WpfConstants
    {
        /// <summary>
        /// Applied once per tic, the factors compound: 100 tics in give 1.005^100 ≈ 1.647 and 100
        /// tics out give 0.995^100 ≈ 0.606. They are not exact inverses, since 1.005 × 0.995 =
        /// 0.999975.
        /// </summary>
        public const double ZoomInScaleMultiplierPerTic = 1.005;
        public const double ZoomOutScaleMultiplierPerTic = 0.995;


        public static readonly TimeSpan DownloadFileTimeout = TimeSpan.FromSeconds(30);
        public static readonly TimeSpan TimeoutCheckDelay = TimeSpan.FromSeconds(1);

        /// <summary>
        /// The pack base URI points into the application's own resources; the part after '#' names
        /// the font family inside that folder.
        /// </summary>
        public static readonly FontFamily FontAwesomeFontFamily = new FontFamily(new Uri("pack://application:,,,/"), "./Resources/Fonts/#Font Awesome 5 Free");
        public static readonly FontFamily ApplicationFont = new FontFamily(new Uri("pack://application:,,,/"), "./Resources/Fonts/#Proxima Nova Rg");
        public static readonly FontFamily ApplicationFontMedium = new FontFamily(new Uri("pack://application:,,,/"), "./Resources/Fonts/#Proxima Nova Medium");
        public static readonly FontFamily ApplicationFontSemiBold = new FontFamily(new Uri("pack://application:,,,/"), "./Resources/Fonts/#Proxima Nova Lt Semibold");
        public static readonly FontFamily ApplicationFontBold = new FontFamily(new Uri("pack://application:,,,/"), "./Resources/Fonts/#Proxima Nova Bold");
        public static readonly TimeSpan UpdateDismissPeriod = TimeSpan.FromDays(1);
        public static readonly TimeSpan UpdateCheckPeriod = TimeSpan.FromMinutes(10);

        internal static class Alpha
        {
            /// <summary>
            /// Opacity values: 0.3 for a faded element, 1.0 for a fully opaque one.
            /// </summary>
            internal const float FadeValue = 0.3f;
            internal const float SolidValue = 1.0f;
        }
    }
}
