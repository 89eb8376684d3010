/*
 * Turns a bound assignee list into badge-ready items by handing it to AssigneeBadges.From, along
 * with a cap on how many to show. The cap comes from the converter parameter, and the mapping is
 * one-way.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using LannoDor.Core.Helpers;
using LannoDor.Core.Interfaces;

namespace LannoDor.Converters
{
    /// <summary>
    /// Converts a list of assignees into badge-ready items for display in tooltips.
    /// </summary>
    public class AssigneeBadgesConverter : IValueConverter
    {
        private const int DefaultLimit = 4;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int limit = DefaultLimit;
            // Only a positive integer parameter overrides the default. For example, "2" gives a
            // limit of 2, while "0", "-3", "abc" or no parameter keep the limit at 4.
            if (parameter != null && int.TryParse(parameter.ToString(), out int parsed) && parsed > 0)
            {
                limit = parsed;
            }
            // Any value that is not an IEnumerable<IDropdownItem> becomes null here before it
            // reaches From.
            var assignees = value as IEnumerable<IDropdownItem>;
            return AssigneeBadges.From(assignees, limit);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
