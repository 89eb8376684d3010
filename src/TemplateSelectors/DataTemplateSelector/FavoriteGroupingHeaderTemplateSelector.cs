using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using LannoDor.Core.ViewModels.Browse;

namespace LannoDor.TemplateSelectors.DataTemplateSelector
{
    /// <summary>
    /// Header of a favourites group (grouped by owner): the signed-in account's own favourites, else
    /// another owner's shared ones.
    /// </summary>
    public class FavoriteGroupingHeaderTemplateSelector : System.Windows.Controls.DataTemplateSelector
    {
        public DataTemplate MyFavoritesTemplate { get; set; }
        public DataTemplate SharedTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if ((item as CollectionViewGroup)?.Items.FirstOrDefault() is FavoriteItemViewModel { IsMine: true })
            {
                return MyFavoritesTemplate;
            }

            return SharedTemplate;
        }
    }
}
