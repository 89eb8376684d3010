using System.Windows.Controls;

namespace LannoDor.Wpf.Controls.Assets
{
    /// <summary>
    /// Shows an icon resource (an ImageSource) uniformly scaled; the app's XAML names it by assembly.
    /// </summary>
    public class SvgImage : Image
    {
    }
}
