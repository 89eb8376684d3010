/*
 * Chooses the button content for a hyperlink overlay from the shape stored on the
 * HyperlinkViewModel's Hyperlink entity: rectangle or circle.
 */
using System.Windows;
using System.Windows.Controls;
using LannoDor.Core.ViewModels.Viewer;

namespace LannoDor.TemplateSelectors.DataTemplateSelector
{
    internal class HyperlinkButtonContentTemplateSelector : System.Windows.Controls.DataTemplateSelector
    {
        public DataTemplate RectangleDataTemplate { get; set; }
        public DataTemplate CircleDataTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is HyperlinkViewModel hyperlink)
            {
                if (hyperlink.Hyperlink.HyperlinkShape == Client.Entities.HyperlinkShape.Rectangle)
                {
                    return RectangleDataTemplate;
                }

                if (hyperlink.Hyperlink.HyperlinkShape == Client.Entities.HyperlinkShape.Circle)
                {
                    return CircleDataTemplate;
                }
            }
            
            // Other shapes, and items that are not a HyperlinkViewModel, fall through to the base
            // selector.
            return base.SelectTemplate(item, container);
        }
    }
}
