using System.Globalization;

namespace LannoDor.Client.Entities.Annotations
{
    /// <summary>
    /// A markup colour; the palette colours have names in English and French.
    /// </summary>
    public readonly record struct Color(byte R, byte G, byte B, byte A = 255)
    {
        public static Color Black { get; } = new(0x00, 0x00, 0x00);
        public static Color White { get; } = new(0xFF, 0xFF, 0xFF);
        public static Color Red { get; } = new(0xE5, 0x39, 0x35);
        public static Color Orange { get; } = new(0xFB, 0x8C, 0x00);
        public static Color Yellow { get; } = new(0xFD, 0xD8, 0x35);
        public static Color Green { get; } = new(0x43, 0xA0, 0x47);
        public static Color Blue { get; } = new(0x1E, 0x88, 0xE5);
        public static Color Purple { get; } = new(0x8E, 0x24, 0xAA);
        public static Color Grey { get; } = new(0x75, 0x75, 0x75);

        /// <summary>
        /// The colours offered for markups, with their English and French names.
        /// </summary>
        public static IReadOnlyList<(Color Color, string En, string Fr)> Palette { get; } = new[]
        {
            (Red, "Red", "Rouge"), (Orange, "Orange", "Orange"), (Yellow, "Yellow", "Jaune"), (Green, "Green", "Vert"),
            (Blue, "Blue", "Bleu"), (Purple, "Purple", "Violet"), (Black, "Black", "Noir"), (Grey, "Grey", "Gris"), (White, "White", "Blanc")
        };

        public int ToInt() => (A << 24) | (R << 16) | (G << 8) | B;

        public string ToHex() => $"#{R:X2}{G:X2}{B:X2}";

        public string Hex => ToHex();

        /// <summary>
        /// "#RRGGBB" or "#AARRGGBB"; black for anything else.
        /// </summary>
        public static Color FromHex(string hex)
        {
            var value = hex?.TrimStart('#');
            if (value == null || (value.Length != 6 && value.Length != 8) || !uint.TryParse(value, NumberStyles.HexNumber, null, out var argb))
            {
                return Black;
            }

            return new Color((byte)(argb >> 16), (byte)(argb >> 8), (byte)argb, value.Length == 8 ? (byte)(argb >> 24) : (byte)255);
        }

        /// <summary>
        /// The palette name in the language, else the hex code.
        /// </summary>
        public string GetName(CultureInfo language)
        {
            var self = this;
            var named = Palette.FirstOrDefault(p => p.Color == self);
            return named.En == null ? ToHex() : language?.TwoLetterISOLanguageName == "fr" ? named.Fr : named.En;
        }
    }
}
