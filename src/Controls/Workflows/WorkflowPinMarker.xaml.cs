/*
 * Code-behind for a XAML user control. The constructor loads the markup through
 * InitializeComponent. Four string dependency properties, StatusColor, BorderColor, IconName and
 * Number, default to null and hold values that bindings can set.
 */
using System.Windows;
using System.Windows.Controls;

namespace LannoDor.Controls.Workflows
{
    /// <summary>
    /// Interaction logic for WorkflowPinMarker.xaml
    /// </summary>
    public partial class WorkflowPinMarker : UserControl
    {
        /// <summary>
        /// Fixed point of 11 by 28, read-only and shared by every instance.
        /// </summary>
        public static readonly Point TipOffset = new Point(11, 28);

        /// <summary>
        /// None of the four properties has a change callback, so this class runs no code when they
        /// change.
        /// </summary>
        public static readonly DependencyProperty StatusColorProperty = DependencyProperty.Register("StatusColor",
            typeof(string), typeof(WorkflowPinMarker), new PropertyMetadata(null));

        public static readonly DependencyProperty BorderColorProperty = DependencyProperty.Register("BorderColor",
            typeof(string), typeof(WorkflowPinMarker), new PropertyMetadata(null));        

        public static readonly DependencyProperty IconNameProperty = DependencyProperty.Register("IconName",
            typeof(string), typeof(WorkflowPinMarker), new PropertyMetadata(null));

        public static readonly DependencyProperty NumberProperty = DependencyProperty.Register("Number",
            typeof(string), typeof(WorkflowPinMarker), new PropertyMetadata(null));

        public WorkflowPinMarker()
        {
            InitializeComponent();
        }

        public string StatusColor
        {
            get { return (string)GetValue(StatusColorProperty); }
            set { SetValue(StatusColorProperty, value); }
        }

        public string BorderColor
        {
            get { return (string)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }

        public string IconName
        {
            get { return (string)GetValue(IconNameProperty); }
            set { SetValue(IconNameProperty, value); }
        }

        public string Number
        {
            get { return (string)GetValue(NumberProperty); }
            set { SetValue(NumberProperty, value); }
        }
    }
}
