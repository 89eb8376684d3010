using LannoDor.Client.Entities.Annotations;

namespace LannoDor.Core.ViewModels.Viewer
{
    public record EstimateLegendItem(string Name, Color Color, int Count)
    {
        public string ColorHex => Color.ToHex();
    }
}
