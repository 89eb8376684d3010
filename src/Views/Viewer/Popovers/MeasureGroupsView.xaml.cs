/*
 * Popover view for MeasureGroupsViewModel that takes three placement interfaces and reports a
 * fixed element name through ElementName.
 */
using System.Drawing;
using MvvmCross.Platforms.Wpf.Views;
using MvvmCross.ViewModels;
using LannoDor.Core.ViewModels.Viewer.Popovers;
using Brush = System.Windows.Media.Brush;
using ListBox = System.Windows.Controls.ListBox;

namespace LannoDor.Views.Viewer.Popovers
{
    public partial class MeasureGroupsView : MvxWpfView<MeasureGroupsViewModel>,
        IRelativeAlignWithTopOf,
        IRelativeLeftOf,
        IPlacementElement
    {
        public MeasureGroupsView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Const, so it is readable without an instance, and ElementName returns it, so both always
        /// give the same string.
        /// </summary>
        public const string TargetName = "MeasureSideBar";

        public string ElementName => TargetName;
    }
}
