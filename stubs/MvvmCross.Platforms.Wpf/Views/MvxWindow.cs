// Stand-in for MvvmCross (not served here): windows whose ViewModel is their DataContext.
using System.Windows;
using MvvmCross.ViewModels;

namespace MvvmCross.Platforms.Wpf.Views;

public class MvxWindow : Window, IMvxView, IDisposable
{
    public MvxWindow()
    {
        Initialized += OnMvxWindowInitialized;
        Closed += (_, _) => Dispose();
    }

    /// <summary>Stored in DataContext, so setting it raises the DataContext change.</summary>
    public IMvxViewModel ViewModel
    {
        get => DataContext as IMvxViewModel;
        set => DataContext = value;
    }

    private void OnMvxWindowInitialized(object sender, EventArgs e)
    {
        if (Application.Current?.MainWindow == this) (Application.Current as MvxApplication)?.ApplicationInitialized();
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing) { }
}

public class MvxWindow<TViewModel> : MvxWindow where TViewModel : class, IMvxViewModel
{
    public new TViewModel ViewModel
    {
        get => DataContext as TViewModel;
        set => DataContext = value;
    }
}
