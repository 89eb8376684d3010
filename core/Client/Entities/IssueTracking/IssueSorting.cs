/*
 * Pairs a sort key with a direction for listing issues; neither can change once the object is
 * built.
 */
namespace LannoDor.Client.Entities.IssueTracking
{
    public class IssueSorting
    {
        /// <summary>
        /// To change the order, build a new instance rather than changing this one.
        /// </summary>
        public IssueSorting(IssueSortMethod sortMethod, IssueSortDirection sortDirection)
        {
            SortMethod = sortMethod;
            SortDirection = sortDirection;
        }

        /// <summary>
        /// Newest first.
        /// </summary>
        public static IssueSorting Default { get; } = new(IssueSortMethod.Number, IssueSortDirection.Descending);

        public IssueSortMethod SortMethod { get; }

        public IssueSortDirection SortDirection { get; }
    }
}
