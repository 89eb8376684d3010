using System.Drawing;

namespace LannoDor.Core.Style
{
    /// <summary>
    /// The app's colours, for code that draws.
    /// </summary>
    public static class Theme
    {
        public static class Colors
        {
            public static Color Red { get; } = Color.FromArgb(0xD3, 0x2F, 0x2F);
            public static Color Grey800 { get; } = Color.FromArgb(0x42, 0x42, 0x42);
            public static Color Primary700 { get; } = Color.FromArgb(0x15, 0x65, 0xC0);
        }
    }
}
