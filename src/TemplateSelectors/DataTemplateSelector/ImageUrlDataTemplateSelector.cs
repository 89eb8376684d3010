/*
 * Turns an icon URL or key string into an icon template by testing its suffix against a fixed list
 * of names and returning the template of the first match. Each suffix maps to one settable
 * template, except that two suffixes share IconShareFavorite. Each test checks the whole suffix,
 * so "icon_remove_from_offline" does not match "icon_offline": its last twelve characters are
 * "from_offline".
 */
using System.Windows;
using System.Windows.Controls;

namespace LannoDor.TemplateSelectors.DataTemplateSelector
{
    public class ImageUrlDataTemplateSelector : System.Windows.Controls.DataTemplateSelector
    {
        public DataTemplate IconSheet { get; set; }
        public DataTemplate IconFavoriteItemMenu { get; set; }
        public DataTemplate IconOfflineMenu { get; set; }
        public DataTemplate IconAddToFavoriteSwipe { get; set; }
        public DataTemplate IconDelete { get; set; }
        public DataTemplate IconRename { get; set; }
        public DataTemplate IconRemoveFromOffline { get; set; }
        public DataTemplate IconSaveForOffline { get; set; }
        public DataTemplate IconTags { get; set; }
        public DataTemplate IconVersionName { get; set; }
        public DataTemplate IconAnnotations { get; set; }
        public DataTemplate IconCheckmark { get; set; }
        public DataTemplate IconLayers { get; set; }
        public DataTemplate IconAdd { get; set; }
        public DataTemplate IconMove { get; set; }
        public DataTemplate IconMeasure { get; set; }
        public DataTemplate IconDownload { get; set; }
        public DataTemplate IconLoading { get; set; }
        public DataTemplate IconShare { get; set; }
        public DataTemplate IconShareFavorite { get; set; }
        public DataTemplate IconMultiSelect { get; set; }
        public DataTemplate ToolbarMeasureGroupsIcon { get; set; }
        public DataTemplate IconNewlyReleased { get; set; }
        public DataTemplate IconOpenWith { get; set; }

        public DataTemplate IconCommunity { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Non-string items, null included, get no template.
            if (!(item is string urlString))
            {
                return null;
            }

            // EndsWith with only a string argument compares with the current culture and is
            // case-sensitive, so "Icon_Sheets" matches nothing.
            if (urlString.EndsWith("icon_sheets"))
            {
                return IconSheet;
            }

            if (urlString.EndsWith("icon_favorite"))
            {
                return IconFavoriteItemMenu;
            }

            if (urlString.EndsWith("icon_offline"))
            {
                return IconOfflineMenu;
            }

            if (urlString.EndsWith("icon_loading"))
            {
                return IconLoading;
            }

            // "icon_add_to_favorite" does not match the earlier "icon_favorite" test, because its
            // last thirteen characters are "d_to_favorite".
            if (urlString.EndsWith("icon_add_to_favorite"))
            {
                return IconAddToFavoriteSwipe;
            }

            if (urlString.EndsWith("icon_delete"))
            {
                return IconDelete;
            }

            if (urlString.EndsWith("icon_rename"))
            {
                return IconRename;
            }

            if (urlString.EndsWith("icon_remove_from_offline"))
            {
                return IconRemoveFromOffline;
            }

            if (urlString.EndsWith("icon_save_for_offline"))
            {
                return IconSaveForOffline;
            }

            if (urlString.EndsWith("icon_tags_header"))
            {
                return IconTags;
            }

            if (urlString.EndsWith("icon_versionname_header"))
            {
                return IconVersionName;
            }

            if (urlString.EndsWith("icon_annotation_header"))
            {
                return IconAnnotations;
            }

            if (urlString.EndsWith("icon_bar_layers"))
            {
                return IconLayers;
            }

            // Suffixes written in camelCase, such as this one, "toolbarMeasure" and
            // "toolbarMultiSelect", are matched exactly as written, without underscores.
            if (urlString.EndsWith("iconMeasureGroups"))
            {
                return ToolbarMeasureGroupsIcon;
            }

            if (urlString.EndsWith("icon_checkmark"))
            {
                return IconCheckmark;
            }

            if (urlString.EndsWith("icon_add"))
            {
                return IconAdd;
            }

            if (urlString.EndsWith("icon_move"))
            {
                return IconMove;
            }

            if (urlString.EndsWith("toolbarMeasure"))
            {
                return IconMeasure;
            }

            if (urlString.EndsWith("icon_download"))
            {
                return IconDownload;
            }

            // "icon_share" does not match "icon_share_favorite", which ends in "favorite", so the
            // shared-favourite test below is still reachable.
            if (urlString.EndsWith("icon_share"))
            {
                return IconShare;
            }

            if (urlString.EndsWith("icon_open_in"))
            {
                return IconOpenWith;
            }

            // Two different suffixes share one template here.
            if (urlString.EndsWith("icon_share_favorite") || urlString.EndsWith("iconLayerPublic"))
            {
                return IconShareFavorite;
            }

            if (urlString.EndsWith("toolbarMultiSelect"))
            {
                return IconMultiSelect;
            }

            if (urlString.EndsWith("icon_newly_released"))
            {
                return IconNewlyReleased;
            }

            if (urlString.EndsWith("icon_community"))
            {
                return IconCommunity;
            }

            // Strings that match no suffix also get no template.
            return null;
        }
    }
}
