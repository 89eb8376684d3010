/*
 * Keeps the weather section's slot strip and two measure cards sized to their scrollers. Widths
 * are recomputed whenever either scroller changes size.
 */
using System;
using System.Windows;
using System.Windows.Controls;

#nullable enable
namespace LannoDor.Views.DailyReports.Sections
{
  public partial class WeatherSection : UserControl
  {
    private const double SlotWidth = 200.0;
    private const int SlotCount = 6;
    private const double MinMeasureStripWidth = 950.0;
    private const double FixedMeasureWidth = 350.0;

    public WeatherSection()
    {
      this.InitializeComponent();
      this.SlotScroller.SizeChanged += (SizeChangedEventHandler) ((_, _) => this.UpdateStripWidths());
      this.MeasureScroller.SizeChanged += (SizeChangedEventHandler) ((_, _) => this.UpdateStripWidths());
    }

    private void UpdateStripWidths()
    {
      // The 1200 floor equals SlotWidth × SlotCount, so all six 200-wide slots fit. A wider
      // scroller stretches the strip to fill it.
      this.SlotStrip.Width = Math.Max(1200.0, this.SlotScroller.ActualWidth);
      double measureWidth = Math.Max(950.0, this.MeasureScroller.ActualWidth);
      // The temperature and wind cards split what remains after FixedMeasureWidth. For example, a
      // 1100 scroller gives (1100 − 350) / 2 = 375 each, while an 800 scroller is raised to 950,
      // giving 300.
      double cardWidth = (measureWidth - 350.0) / 2.0;
      this.TemperatureCard.Width = cardWidth;
      this.WindCard.Width = cardWidth;
    }
  }
}
