/*
 * Code-behind for the child link-documents view; it closes its view model when a
 * CloseLinkDocumentsModalMessage arrives. The subscription is made on Loaded and dropped on
 * Unloaded.
 */
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Core.Messages.Documents;
using LannoDor.Core.ViewModels.Documents.Modals;
using System;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;

#nullable enable
namespace LannoDor.Views.Documents.Modals
{
  public partial class LinkDocumentsChildView : MvxWpfView<LinkDocumentsChildViewModel>
  {
    /// <summary>
    /// SerialDisposable disposes its previous value whenever a new one is assigned, so a repeated
    /// Loaded replaces the subscription instead of stacking it.
    /// </summary>
    private readonly 
    #nullable disable
    SerialDisposable _closeSubscription = new SerialDisposable();

    public LinkDocumentsChildView()
    {
      this.InitializeComponent();
      this.Loaded += new RoutedEventHandler(this.OnLoaded);
      this.Unloaded += new RoutedEventHandler(this.OnUnloaded);
    }

    private void OnLoaded(object sender, EventArgs e)
    {
      IMvxMessenger messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();
      // Handled on the main thread; if ViewModel is null the message is ignored.
      this._closeSubscription.Disposable = messenger.SubscribeOnMainThread<CloseLinkDocumentsModalMessage>((Action<CloseLinkDocumentsModalMessage>) (_ => this.ViewModel?.Close((string) null)));
    }

    private void OnUnloaded(object sender, EventArgs e)
    {
      // Assigning null disposes the current subscription, so close messages no longer reach an
      // unloaded view.
      this._closeSubscription.Disposable = (IDisposable) null;
    }
  }
}
