/*
 * User control that loads its XAML and exposes a single TextSource dependency property of type
 * object, so XAML can bind or style it.
 */
using System.Windows;
using System.Windows.Controls;

namespace LannoDor.Views.Viewer.Popovers
{
    public partial class CustomColorPanel : UserControl
    {
        /// <summary>
        /// The wrapper only forwards to GetValue and SetValue; WPF bindings and styles set the
        /// value through the dependency property directly, so logic added here would be skipped.
        /// </summary>
        public object TextSource
        {
            get
            {
                return GetValue(TextSourceProperty);
            }
            set
            {
                SetValue(TextSourceProperty, value);
            }
        }
        /// <summary>
        /// Registered with no change callback and no explicit default, so the value starts as null
        /// and no code runs when it changes.
        /// </summary>
        public static readonly global::System.Windows.DependencyProperty TextSourceProperty = global::System.Windows.DependencyProperty.Register("TextSource", typeof(object), typeof(global::LannoDor.Views.Viewer.Popovers.CustomColorPanel), new global::System.Windows.PropertyMetadata(
            default(global::System.Windows.PropertyChangedCallback)));

        public CustomColorPanel()
        {
            InitializeComponent();
        }
    }
}
