namespace LannoDor.Core.Models.SmartPath
{
    /// <summary>
    /// The font size and insets of a takeoff text box's lines: the authored size, shrunk so every
    /// line fits the box's height.
    /// </summary>
    public record SmartPathTextBoxLayout(double FontSize, double HorizontalInset, double VerticalInset)
    {
        public static SmartPathTextBoxLayout For(double boxHeight, int lineCount, double modelFontSize)
        {
            var fitting = boxHeight / Math.Max(1, lineCount) * 0.9;
            var fontSize = modelFontSize > 0 ? Math.Min(modelFontSize, fitting) : fitting;
            return new SmartPathTextBoxLayout(fontSize, fontSize * 0.25, Math.Max(0, (boxHeight - fontSize * lineCount) / 2));
        }
    }
}
