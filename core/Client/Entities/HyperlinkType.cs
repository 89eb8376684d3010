namespace LannoDor.Client.Entities
{
    /// <summary>
    /// A hyperlink drawn over an area, or a smart link: a round mark placed on a sheet reference.
    /// </summary>
    public enum HyperlinkType
    {
        Hyperlink,
        SmartLink
    }
}
