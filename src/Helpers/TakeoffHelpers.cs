using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using LannoDor.Client.Entities.SmartPath;

namespace LannoDor.Helpers;

public static class TakeoffHelpers
{
    #region Count Symbols Fonts & Sizes

    private static readonly FontFamily CountSymbolsFontFamily = new FontFamily(new Uri("pack://application:,,,/"),
        "./Resources/Fonts/#count-symbols");

    /// <summary>
    /// Resolves a hex symbol code (e.g. "F012") to a Unicode glyph character.
    /// The code is parsed directly as a hex number and converted via char.ConvertFromUtf32.
    /// If the code can't be resolved (empty, invalid hex, or not found in the font),
    /// returns a default glyph based on the drawing tool type.
    /// </summary>
    public static string GetGlyph(this string symbolCode, int drawingToolId)
    {
        // Handle empty or invalid codes — use drawing tool-based defaults
        if (string.IsNullOrWhiteSpace(symbolCode) ||
            !int.TryParse(symbolCode, NumberStyles.HexNumber, null, out int code))
            return GetDefaultSymbolUnicode(drawingToolId);

        // Throws for values beyond U+10FFFF or in the surrogate range, which hex parsing can
        // produce.
        var unicode = char.ConvertFromUtf32(code);

        // Check whether the resolved code point actually exists in the font
        new Typeface(CountSymbolsFontFamily, FontStyles.Normal, FontWeights.Normal, FontStretches.Condensed)
            .TryGetGlyphTypeface(out GlyphTypeface glyphTypeFace);
        if (glyphTypeFace == null || !glyphTypeFace.CharacterToGlyphMap.TryGetValue(code, out _))
        {
            // Code is valid hex but has no glyph in the font — use defaults
            unicode = GetDefaultSymbolUnicode(drawingToolId);
        }

        return unicode;
    }

    /// <summary>
    /// Returns default glyph characters for a drawing tool type when no usable symbol code is set.
    /// </summary>
    private static string GetDefaultSymbolUnicode(int drawingToolId)
    {
        // Any id that is not a linear type falls back to the count glyph.
        return (SmartPathAnnotationType)drawingToolId switch
        {
            SmartPathAnnotationType.Linear or SmartPathAnnotationType.LinearCylinder => "\uF112", // Linear symbol
            _ => "\uE928", // Count symbol
        };
    }

    /// <summary>
    /// Maps a symbol size id to a font size: 1 = 12, 2 = 18, 3 = 24, otherwise 18.
    /// </summary>
    public static float GetGlyphFontSize(this int symbolTypeSizeId)
    {
        return symbolTypeSizeId switch
        {
            1 => 12f,
            2 => 18f,
            3 => 24f,
            _ => 18f,
        };
    }
    #endregion
}
