// Stand-in for MvvmCross (not served here): user-control views whose ViewModel is their DataContext.
using System.Windows.Controls;
using MvvmCross.ViewModels;

namespace MvvmCross.Platforms.Wpf.Views;

public class MvxWpfView : UserControl, IMvxView
{
    /// <summary>Stored in DataContext, so setting it raises the DataContext change.</summary>
    public IMvxViewModel ViewModel
    {
        get => DataContext as IMvxViewModel;
        set => DataContext = value;
    }
}

public class MvxWpfView<TViewModel> : MvxWpfView where TViewModel : class, IMvxViewModel
{
    public new TViewModel ViewModel
    {
        get => DataContext as TViewModel;
        set => DataContext = value;
    }
}
