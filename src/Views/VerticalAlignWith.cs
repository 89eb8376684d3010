/*
 * The two vertical alignments IRelativeVeritcalAlign can report: TopOf, BottomOf.
 */
namespace LannoDor.Views
{
    public enum VerticalAlignWith
    {
        TopOf,
        BottomOf
    }
}
