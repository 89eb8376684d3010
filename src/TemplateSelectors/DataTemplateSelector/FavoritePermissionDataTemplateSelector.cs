/*
 * Picks an icon template for a FavoritePermission: Private, Public and Shared each have their own,
 * and anything else gets NotFoundIcon.
 */
using System.Windows;
using System.Windows.Controls;
using LannoDor.Client.Entities;

namespace LannoDor.TemplateSelectors.DataTemplateSelector
{
    public class FavoritePermissionDataTemplateSelector : System.Windows.Controls.DataTemplateSelector
    {
        public DataTemplate PrivateIcon { get; set; }
        public DataTemplate PublicIcon { get; set; }
        public DataTemplate SharedIcon { get; set; }
        public DataTemplate NotFoundIcon { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Items that are not a FavoritePermission, null, and enum values outside the three
            // cases all fall through to NotFoundIcon.
            if (item is FavoritePermission type)
            {
                switch (type)
                {
                    case FavoritePermission.Private: return PrivateIcon;
                    case FavoritePermission.Public: return PublicIcon;
                    case FavoritePermission.Shared: return SharedIcon;
                }
            }

            return NotFoundIcon;
        }
    }
}
