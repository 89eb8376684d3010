namespace LannoDor.Core.Helpers
{
    /// <summary>
    /// Colours and icon names of workflows. Icon names are keys of icon templates.
    /// </summary>
    public static class WorkflowVisuals
    {
        private const string DefaultColor = "grey";

        private static readonly Dictionary<string, (string Light, string Strong)> Palette = new(StringComparer.OrdinalIgnoreCase)
        {
            ["green"] = ("#E3F4E8", "#1E8E3E"),
            ["orange"] = ("#FFF0DB", "#E37400"),
            ["red"] = ("#FCE4E4", "#D93025"),
            ["blue"] = ("#E1ECFD", "#1A73E8"),
            ["purple"] = ("#F0E6FA", "#8430CE"),
            ["yellow"] = ("#FFF8D6", "#B08800"),
            [DefaultColor] = ("#EEEEEE", "#5F6368")
        };

        /// <summary>
        /// The light (background) and strong (text, dot, pin) colours of a status colour name as
        /// hex; a hex colour is used as it is, an unknown name is grey. explicitHex, when given,
        /// replaces the strong colour.
        /// </summary>
        public static (string Item1, string Item2) PillColors(string colorName, string explicitHex)
        {
            var colors = colorName?.StartsWith('#') == true
                ? (colorName, colorName)
                : Palette.GetValueOrDefault(colorName ?? DefaultColor, Palette[DefaultColor]);
            return (colors.Item1, string.IsNullOrEmpty(explicitHex) ? colors.Item2 : explicitHex);
        }

        /// <summary>
        /// The icon of what the change is about.
        /// </summary>
        public static string HistoryEntityIconName(HistoryFieldAction action) => action switch
        {
            HistoryFieldAction.StatusChanged => "icon-status",
            HistoryFieldAction.AssigneeChanged => "icon-user",
            HistoryFieldAction.DueDateChanged => "icon-calendar",
            HistoryFieldAction.CommentAdded => "icon-comment",
            HistoryFieldAction.FileAdded or HistoryFieldAction.FileRemoved => "icon-attachment",
            HistoryFieldAction.ReferenceNumberChanged => "icon-hashtag",
            HistoryFieldAction.ImpactChanged => "icon-impact",
            _ => "icon-workflow"
        };

        /// <summary>
        /// The icon of the kind of change: added, removed or edited.
        /// </summary>
        public static string HistoryActionIconName(HistoryFieldAction action) => action switch
        {
            HistoryFieldAction.Created or HistoryFieldAction.CommentAdded or HistoryFieldAction.FileAdded => "icon-plus",
            HistoryFieldAction.FileRemoved => "icon-trash",
            _ => "icon-edit"
        };
    }
}
