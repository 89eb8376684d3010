/*
 * Read-only vertical alignment a view requests: top or bottom.
 */
namespace LannoDor.Views
{
    public interface IRelativeVeritcalAlign
    {
        VerticalAlignWith VerticalAlign { get; }
    }
}
