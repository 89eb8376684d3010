namespace LannoDor.Views
{
    public interface IPlacementElement
    {
        /// <summary>
        /// x:Name of the element in the main container that the popover is placed against when no
        /// originating view is given.
        /// </summary>
        string ElementName { get; }
    }
}
