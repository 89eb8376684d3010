/*
 * The shape of a hyperlink's area on the page.
 */
namespace LannoDor.Client.Entities
{
    public enum HyperlinkShape
    {
        Rectangle,
        Circle
    }
}
