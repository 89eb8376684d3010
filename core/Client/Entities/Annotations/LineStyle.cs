/*
 * How a markup's line is stroked: solid, dashed or dotted.
 */
namespace LannoDor.Client.Entities.Annotations
{
    public enum LineStyle
    {
        Solid,
        Dashed,
        Dotted
    }
}
