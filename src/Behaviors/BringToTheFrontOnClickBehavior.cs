/*
 * On a mouse press, touch or wheel turn over the element, asks the WPF view presenter to bring the
 * hosting MvxWpfView to the front. The view is found once the element has loaded, then cached.
 * StartAttach wires the handlers, and the disposable it returns unwires them and drops both cached
 * references.
 */
using Microsoft.Xaml.Behaviors;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using System.Reactive;
using System.Windows;
using System.Windows.Controls;
using MvvmCross.Platforms.Wpf.Presenters;
using MvvmCross.Platforms.Wpf.Presenters.Attributes;
using MvvmCross.Platforms.Wpf.Views;
using Newtonsoft.Json;
using LannoDor.Core.ViewModels.Viewer;
using LannoDor.Extensions;
using System.Reactive.Disposables;
using System.Windows.Input;

namespace LannoDor.Behaviors
{
    public class BringToTheFrontOnClickBehavior : AutoDisposeBehavior<FrameworkElement>
    {
        private MvxWpfView? _baseView;
        private WpfViewPresenter? _presenter;

        public override IDisposable StartAttach()
        {
            // The handlers call the presenter directly, so the registered IMvxWpfViewPresenter
            // must be a WpfViewPresenter.
            _presenter = Mvx.IoCProvider.Resolve<IMvxWpfViewPresenter>() as WpfViewPresenter;

            AssociatedObject.Loaded += AssociatedObjectOnLoaded;
            AssociatedObject.TouchDown += AssociatedObjectOnTouchDown;
            AssociatedObject.MouseDown += AssociatedObjectOnMouseDown;
            AssociatedObject.MouseWheel += AssociatedObjectOnMouseWheel;
            return Disposable.Create(() =>
            {
                AssociatedObject.Loaded -= AssociatedObjectOnLoaded;
                AssociatedObject.TouchDown -= AssociatedObjectOnTouchDown;
                AssociatedObject.MouseDown -= AssociatedObjectOnMouseDown;
                AssociatedObject.MouseWheel -= AssociatedObjectOnMouseWheel;
                _presenter = null;
                _baseView = null;
            });
        }

        /// <summary>
        /// Every input handler passes the view cached by AssociatedObjectOnLoaded, so _baseView is
        /// set only after Loaded has fired.
        /// </summary>
        private void AssociatedObjectOnMouseWheel(object sender, MouseWheelEventArgs mouseWheelEventArgs)
        {
	        _presenter!.BringToTheFront(_baseView!);
        }

        private void AssociatedObjectOnMouseDown(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
	        _presenter!.BringToTheFront(_baseView!);
        }

        private void AssociatedObjectOnTouchDown(object sender, TouchEventArgs touchEventArgs)
        {
	        _presenter!.BringToTheFront(_baseView);
        }

        private  void AssociatedObjectOnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {

	        // The element is itself the view to raise when it is an MvxWpfView; otherwise its
	        // nearest MvxWpfView ancestor is used.
	        if (AssociatedObject is MvxWpfView baseView)
	        {
		        _baseView = baseView;
		        return;
	        }

	        _baseView = AssociatedObject.FindParentControl<MvxWpfView>()!;
        }
    }
}
