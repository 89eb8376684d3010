/*
 * Chooses an item container style from SelectableItemViewModel.Selected: unselected items get
 * ActiveStyle and selected items get InactiveStyle.
 */
using System.Windows;
using System.Windows.Controls;
using LannoDor.Core.ViewModels.Browse;

namespace LannoDor.TemplateSelectors.StyleSelector
{
    public class SelectableItemStyleSelector : System.Windows.Controls.StyleSelector
    {
        public Style ActiveStyle { get; set; }
        public Style InactiveStyle { get; set; }

        public override Style SelectStyle(object item, DependencyObject container)
        {
            var selectableItemViewModel = item as SelectableItemViewModel;

            // Items that are not a SelectableItemViewModel, null included, get the base selector's
            // style.
            if (selectableItemViewModel == null)
            {
                return base.SelectStyle(item, container);
            }

            if (!selectableItemViewModel.Selected)
            {
                return ActiveStyle;
            }
            return InactiveStyle;
        }
    }
}
