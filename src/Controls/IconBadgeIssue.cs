/*
 * Declares an issue badge control with three dependency properties that are all plain storage:
 * status, flag visibility and an acronym. Their defaults are the default IssueStatus, false and
 * null. There is no property-changed logic, so the default style has to supply the whole look.
 */
using System.Windows;
using System.Windows.Controls;
using LannoDor.Client.Entities.IssueTracking;

namespace LannoDor.Controls
{
    class IconBadgeIssue : ContentControl
    {
        public static readonly DependencyProperty StatusProperty = DependencyProperty.Register("Status", typeof (IssueStatus), typeof (IconBadgeIssue),  new PropertyMetadata(default(IssueStatus)));

        public static readonly DependencyProperty IsFlagVisibleProperty = DependencyProperty.Register("IsFlagVisible", typeof (bool), typeof (IconBadgeIssue), new PropertyMetadata(false));

        public static readonly DependencyProperty AcronymProperty = DependencyProperty.Register("Acronym", typeof (string), typeof (IconBadgeIssue), new PropertyMetadata(null));

        public IssueStatus Status
        {
            get { return (IssueStatus) GetValue(StatusProperty); }
            set { SetValue(StatusProperty, value); }
        }

        public bool IsFlagVisible
        {
            get { return (bool)GetValue(IsFlagVisibleProperty); }
            set { SetValue(IsFlagVisibleProperty, value); }
        }

        public string Acronym
        {
            get { return (string)GetValue(AcronymProperty); }
            set { SetValue(AcronymProperty, value); }
        }

        /// <summary>
        /// Makes WPF look up the theme style keyed by IconBadgeIssue instead of the ContentControl
        /// style.
        /// </summary>
        static IconBadgeIssue()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(IconBadgeIssue),
                new FrameworkPropertyMetadata(typeof(IconBadgeIssue)));
        }
    }
}
