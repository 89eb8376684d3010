/*
 * Picks a Document, Folder or Favorite template for either of two ItemType enums: the one imported
 * from Client.Entities.FavoriteItem and Client.Entities.ItemType. Each enum goes to its own
 * helper, and values outside the mapped cases throw instead of returning a template.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using LannoDor.Client.Entities.FavoriteItem;

namespace LannoDor.TemplateSelectors.DataTemplateSelector
{
    public class ItemTypeDataTemplateSelector : System.Windows.Controls.DataTemplateSelector
    {
        public DataTemplate Document { get; set; }
        public DataTemplate Folder { get; set; }
        public DataTemplate Favorite { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The FavoriteItem enum is tested first, and its helper has no Favorite case.
            if (item is ItemType favoriteItemType)
            {
                return GetFromFavorite(favoriteItemType);
            }

            // Items of neither enum type, null included, go to the base selector.
            if (!(item is Client.Entities.ItemType itemType))
            {
                return base.SelectTemplate(item, container);
            }

            return GetFromDownloadItem(itemType);
        }

        private DataTemplate GetFromDownloadItem(Client.Entities.ItemType type)
        {
            switch (type)
            {
                case Client.Entities.ItemType.Document:
                    return Document;
                case Client.Entities.ItemType.Folder:
                    return Folder;
                case Client.Entities.ItemType.Favorite:
                    return Favorite;
                default:
                    // Throws ArgumentOutOfRangeException carrying the value, so an unmapped enum
                    // value surfaces as an exception during template selection.
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        private DataTemplate GetFromFavorite(ItemType type)
        {
            switch (type)
            {
                case ItemType.Document:
                    return Document;
                case ItemType.Folder:
                    return Folder;
                // Any FavoriteItem ItemType value other than Document and Folder throws.
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }
    }

}
