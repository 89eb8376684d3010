/*
 * Selects a template for each DisplayUnitType value, with one settable property per case, so XAML
 * can show different content for letter, metric, imperial or no units.
 */
using System.Windows;
using System.Windows.Controls;
using LannoDor.Client.Entities.Annotations;

namespace LannoDor.TemplateSelectors.DataTemplateSelector
{
    public class DisplayUnitTypeTemplateSelector : System.Windows.Controls.DataTemplateSelector
    {
        public DataTemplate None { get; set; }

        public DataTemplate Letter { get; set; }

        public DataTemplate Metric { get; set; }

        public DataTemplate Imperial { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // A DisplayUnitType value outside the four named cases skips the switch and falls
            // through to the base selector, as does any item that is not a DisplayUnitType.
            if (item is DisplayUnitType displayUnitType)
            {
                switch (displayUnitType)
                {
                    case DisplayUnitType.Letter:
                        return Letter;

                    case DisplayUnitType.Metric:
                        return Metric;
                    case DisplayUnitType.Imperial:
                        return Imperial;
                    case DisplayUnitType.None:
                        return None;
                }
            }
            return base.SelectTemplate(item, container);
        }
    }
}
