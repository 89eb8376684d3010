/*
 * WPF code-behind typed to PlanViewModel through MvxWpfView, with no extra interfaces and no logic
 * beyond loading the XAML.
 */
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.ViewModels.Plan;

namespace LannoDor.Views.Plan
{
    /// <summary>
    /// Interaction logic for PlanView.xaml
    /// </summary>
    public partial class PlanView : MvxWpfView<PlanViewModel>
    {
        public PlanView()
        {
            InitializeComponent();
        }
    }
}
