using LannoDor.Client.Entities.Annotations;

namespace LannoDor.Core.ViewModels.Viewer
{
    /// <summary>
    /// SymbolUnicode and DrawingToolId choose the takeoff symbol drawn beside the name.
    /// </summary>
    public record EstimateLegendItem(string Name, Color Color, int Count, string SymbolUnicode, int DrawingToolId)
    {
        public string ColorHex => Color.ToHex();
    }
}
