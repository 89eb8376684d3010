/*
 * Maps an AnnotationToolState value to one of two templates set from XAML: Normal and Unsupported
 * share NormalState, and Locked gets LockedState.
 */
using System.Windows;
using System.Windows.Controls;
using LannoDor.Core.ViewModels;

namespace LannoDor.TemplateSelectors.DataTemplateSelector
{
    public class AnnotationToggleDataTemplateSelector : System.Windows.Controls.DataTemplateSelector
    {
        public DataTemplate NormalState { get; set; }
        public DataTemplate LockedState { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            switch (item)
            {
                case AnnotationToolState.Normal:
                case AnnotationToolState.Unsupported:
                    return NormalState;
                case AnnotationToolState.Locked:
                    return LockedState;
                // Any other AnnotationToolState value defers to the base selector, while items
                // that are not an AnnotationToolState at all, null included, fall to NormalState
                // below.
                case AnnotationToolState _:
                    return base.SelectTemplate(item, container);
                default:
                    return NormalState;
            }
        }
    }
}
