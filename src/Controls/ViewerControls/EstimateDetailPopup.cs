/*
 * A lookless WPF control that shows an estimate's name, a detail string and a sequence of geometry
 * properties. A control template from a theme style displays them by binding to these three
 * dependency properties. Each of them defaults to null and has no change callback, so the class
 * holds values and runs no logic of its own.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using LannoDor.Client.Entities.SmartPath;

namespace LannoDor.Controls.ViewerControls
{
    public class EstimateDetailPopup : Control
    {
        #region dependencyServices

        public static readonly DependencyProperty EstimateNameProperty = DependencyProperty.Register(
            nameof(EstimateName), typeof(string), typeof(EstimateDetailPopup), new PropertyMetadata(null));

        public string EstimateName
        {
            get => (string)GetValue(EstimateNameProperty);
            set => SetValue(EstimateNameProperty, value);
        }

        public static readonly DependencyProperty EstimateDetailProperty = DependencyProperty.Register(
            nameof(EstimateDetail), typeof(string), typeof(EstimateDetailPopup), new PropertyMetadata(null));

        public string EstimateDetail
        {
            get => (string)GetValue(EstimateDetailProperty);
            set => SetValue(EstimateDetailProperty, value);
        }

        /// <summary>
        /// Declared as IEnumerable, so any sequence of GeometryProperty can be assigned, and
        /// replacing the whole value is what raises a property change.
        /// </summary>
        public static readonly DependencyProperty GeometryPropertiesProperty = DependencyProperty.Register(
            nameof(GeometryProperties), typeof(IEnumerable<GeometryProperty>), typeof(EstimateDetailPopup), new PropertyMetadata(null));

        public IEnumerable<GeometryProperty> GeometryProperties
        {
            get => (IEnumerable<GeometryProperty>)GetValue(GeometryPropertiesProperty);
            set => SetValue(GeometryPropertiesProperty, value);
        }

        #endregion


        static EstimateDetailPopup()
        {
            // Without this override the control would keep Control's default style key and get no
            // template from its own theme style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(EstimateDetailPopup),
                new FrameworkPropertyMetadata(typeof(EstimateDetailPopup)));
        }
    }
}
