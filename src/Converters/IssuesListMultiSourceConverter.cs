/*
 * Picks one of eight pre-sorted issue collections to show. The choice depends on an IssueSorting
 * at values[0] and a group-by-status flag at values[1]. The collections must be bound at values[2]
 * through values[9] in the order given by the index constants. Fewer than ten values makes the
 * indexing throw.
 */
using LannoDor.Client.Entities.IssueTracking;
using LannoDor.Core.ViewModels.IssueTracking;
using System;
using System.Globalization;
using System.Windows.Data;

namespace LannoDor.Converters
{
    public class IssuesListMultiSourceConverter : IMultiValueConverter
    {
        private const int SortMethod = 0;
        private const int GroupByStatus = 1;

        /// <summary>
        /// Indexes 2–5 hold the descending collections and 6–9 the ascending ones. Within each
        /// block the order is ungrouped due date, ungrouped number, grouped due date, then grouped
        /// number.
        /// </summary>
        private const int CollectionNoGroupDueDateDescending = 2;
        private const int CollectionNoGroupNumberDescending = 3;
        private const int CollectionWithGroupDueDateDescending = 4;
        private const int CollectionWithGroupNumberDescending = 5;

        private const int CollectionNoGroupDueDateAscending = 6;
        private const int CollectionNoGroupNumberAscending = 7;
        private const int CollectionWithGroupDueDateAscending = 8;
        private const int CollectionWithGroupNumberAscending = 9;


        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {

            // A missing or non-bool flag counts as false, which selects the ungrouped collections.
            var groupByStatus = values[1] as bool? ?? default;
            // Any value that is not an IssueSorting falls back to IssueSorting.Default, whose
            // method and direction then drive the same switch.
            var sorting = values[0] as IssueSorting ?? IssueSorting.Default;

            if (groupByStatus == false)
            {
                switch (sorting.SortMethod)
                {
                    // 편의상 이슈/즐겨찾기를 구분하지 않고 동일한 정렬 규칙을 부여
                    case IssueSortMethod.DueDate:
                        // Any direction other than Descending takes the ascending collection. For
                        // example, ungrouped due date ascending returns values[6].
                        return sorting.SortDirection == IssueSortDirection.Descending ?
                            values[CollectionNoGroupDueDateDescending] : values[CollectionNoGroupDueDateAscending];

                    case IssueSortMethod.Number:
                        return sorting.SortDirection == IssueSortDirection.Descending ?
                            values[CollectionNoGroupNumberDescending] : values[CollectionNoGroupNumberAscending];


                    // Sort methods other than DueDate and Number fall back to the ungrouped
                    // number-ascending collection at index 7.
                    default:
                        return values[CollectionNoGroupNumberAscending];
                }
            }
            else
            {
                switch (sorting.SortMethod)
                {
                    // 편의상 이슈/즐겨찾기를 구분하지 않고 동일한 정렬 규칙을 부여
                    case IssueSortMethod.DueDate:
                        // Grouped due-date sorting returns index 4 for Descending and index 8 for
                        // any other direction.
                        return sorting.SortDirection == IssueSortDirection.Descending ?
                            values[CollectionWithGroupDueDateDescending] : values[CollectionWithGroupDueDateAscending];

                    // In grouped mode, a Descending direction picks index 5 and Ascending picks
                    // index 9.
                    case IssueSortMethod.Number:
                        return sorting.SortDirection == IssueSortDirection.Descending ?
                            values[CollectionWithGroupNumberDescending] : values[CollectionWithGroupNumberAscending];

                    default:
                        // In grouped mode, unknown sort methods fall back to the grouped
                        // number-ascending collection at index 9.
                        return values[CollectionWithGroupNumberAscending];

                }
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
