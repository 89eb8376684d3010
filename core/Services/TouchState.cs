/*
 * Stages of one touch gesture: start, movement, release or tap.
 */
namespace LannoDor.Core.Services
{
    public enum TouchState
    {
        Started,
        Move,
        Released,
        Tapped
    }
}
