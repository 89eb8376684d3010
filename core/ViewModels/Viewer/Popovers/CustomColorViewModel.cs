using LannoDor.Core.Models;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using Color = LannoDor.Client.Entities.Annotations.Color;

namespace LannoDor.Core.ViewModels.Viewer.Popovers
{
    /// <summary>
    /// A colour picked on the colour wheel, or typed as a hex code.
    /// </summary>
    public class CustomColorViewModel : MvxNotifyPropertyChanged
    {
        private const double SnapRatio = 0.05;
        private Color _color = Color.Red;

        public CustomColorViewModel(Action<Color> apply)
        {
            ApplyCommand = new MvxCommand(() => apply(Color));
        }

        public Color Color
        {
            get => _color;
            set
            {
                if (SetProperty(ref _color, value))
                {
                    RaisePropertyChanged(nameof(Hex));
                    RaisePropertyChanged(nameof(WheelX));
                    RaisePropertyChanged(nameof(WheelY));
                }
            }
        }

        public string Hex
        {
            get => Color.ToHex();
            set
            {
                if (value?.TrimStart('#').Length == 6)
                    Color = Color.FromHex(value.StartsWith('#') ? value : "#" + value);
            }
        }

        /// <summary>
        /// Where the colour is on the wheel, for its thumb.
        /// </summary>
        public double WheelX => ColorWheel.PointOf(System.Drawing.Color.FromArgb(Color.R, Color.G, Color.B)).X;

        public double WheelY => ColorWheel.PointOf(System.Drawing.Color.FromArgb(Color.R, Color.G, Color.B)).Y;

        public MvxCommand ApplyCommand { get; }

        /// <summary>
        /// Picks the wheel's colour at (x, y): centre (0, 0), rim at distance 1.
        /// </summary>
        public void SetWheelPoint(double x, double y)
        {
            var color = ColorWheel.ColorAt(new WheelPoint(x, y), SnapRatio);
            Color = new Color(color.R, color.G, color.B);
        }
    }
}
