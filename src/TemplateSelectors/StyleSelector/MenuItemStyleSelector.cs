/*
 * Styles menu entries by whether their MenuItemViewModel has a command: entries with one get
 * ActiveStyle and entries without one get InactiveStyle.
 */
using System.Windows;
using System.Windows.Controls;
using LannoDor.Core.ViewModels;

namespace LannoDor.TemplateSelectors.StyleSelector
{
    public class MenuItemStyleSelector : System.Windows.Controls.StyleSelector
    {
        public Style ActiveStyle { get; set; }
        public Style InactiveStyle { get; set; }

        public override Style SelectStyle(object item, DependencyObject container)
        {
            var menuItemViewModel = item as MenuItemViewModel;

            // Items that are not a MenuItemViewModel, null included, keep the base selector's
            // style.
            if (menuItemViewModel == null)
            {
                return base.SelectStyle(item, container);
            }
            if (!menuItemViewModel.HasCommand)
            {
                return InactiveStyle;
            }

            return ActiveStyle;
        }
    }

}
