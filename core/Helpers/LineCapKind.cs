/*
 * How stroke ends are drawn; Round makes LineStyleIcon shorten its path.
 */
namespace LannoDor.Core.Helpers
{
    public enum LineCapKind
    {
        Flat,
        Round
    }
}
