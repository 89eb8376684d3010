/*
 * WPF view bound to TakeoffsFilterViewModel; the constructor only loads the paired XAML, where the
 * filter controls and their bindings are declared.
 */
using System.Linq.Expressions;
using System.Windows;
using Microsoft.Xaml.Behaviors.Core;
using MvvmCross.Platforms.Wpf.Presenters.Attributes;
using MvvmCross.Platforms.Wpf.Views;
using MvvmCross.ViewModels;
using LannoDor.Core.ViewModels.Takeoffs;

namespace LannoDor.Views.takeoffs
{
    public partial class TakeoffsFilterView : MvxWpfView<TakeoffsFilterViewModel>
    {
        public TakeoffsFilterView()
        {
            // Creates the XAML-declared controls; skipping it leaves the view empty.
            this.InitializeComponent();
        }
    }
}
