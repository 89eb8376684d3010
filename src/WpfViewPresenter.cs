/*
 * Manages WPF content views and popups as children of one Grid named "Container" inside the root
 * content control, stacked by a z-index counter that rises with each presentation. Present and
 * PresentPopup add views. Close, CloseByContext, ClearTopIfNeeded and PopViewHint remove them and
 * run the view model's lifecycle calls, after which ShowNextInStack re-enables the new top view.
 * Popups with an originating element or Rect are tracked in dictionaries and moved with render
 * transforms when they load, resize or the container resizes. Context names group popups into
 * ordered lists. One reusable secondary browser window is also kept.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using Microsoft.Extensions.Logging;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Logging;
using MvvmCross.Platforms.Wpf.Presenters;
using MvvmCross.Platforms.Wpf.Views;
using MvvmCross.Plugin.Messenger;
using MvvmCross.Presenters.Attributes;
using MvvmCross.Presenters.Hints;
using MvvmCross.ViewModels;
using LannoDor.Behaviors;
using LannoDor.Core;
using LannoDor.Core.Extensions;
using LannoDor.Core.Messages;
using LannoDor.Core.PresentationHints;
using LannoDor.Core.Services;
using LannoDor.Core.Services.Entities;
using LannoDor.Core.ViewModels;
using LannoDor.Core.ViewModels.Viewer;
using LannoDor.Extensions;
using LannoDor.Logging;
using LannoDor.Views;
using LannoDor.Views.Viewer.Popovers;
using Application = System.Windows.Application;
using Binding = System.Windows.Data.Binding;
using Point = System.Windows.Point;
using Screen = System.Windows.Forms.Screen;

namespace LannoDor
{
	/// <summary>
	/// Replaces the base content handling so views stack inside a Grid instead of replacing the
	/// content control's content.
	/// </summary>
	public class WpfViewPresenter : MvxWpfViewPresenter
	{
		/// <summary>
		/// Resolved on first access rather than at construction, so the service only has to be
		/// registered by the time it is first used.
		/// </summary>
		private readonly Lazy<IDeviceInfo> _deviceInfoInstance = new Lazy<IDeviceInfo>(() => Mvx.IoCProvider!.Resolve<IDeviceInfo>());

		private readonly Lazy<ApplicationService> _applicationServiceInstance =
			new Lazy<ApplicationService>(() => Mvx.IoCProvider!.Resolve<ApplicationService>());

		/// <summary>
		/// Gap in device-independent units kept between a popup and its origin or the container
		/// edges.
		/// </summary>
		private const double PositionalOffset = 5;

		/// <summary>
		/// Its Children, in the order they were added, form the back stack exposed by BackStack;
		/// popups are added to the same collection.
		/// </summary>
		private readonly Grid _viewContainer;

		/// <summary>
		/// Dictionary to speed up context lookup (done in each view control transition) without having to navigate through entire visual tree.
		/// </summary>
		private readonly IDictionary<string, IList<FrameworkElement>> _contextPopup = new Dictionary<string, IList<FrameworkElement>>();

		/// <summary>
		/// Map of a popup view and its originating view.
		/// Used for relative positionning or adjustment when parent view position changes or view container changes.
		/// </summary>
		private readonly IDictionary<FrameworkElement, object> _popupsOriginatingViews = new Dictionary<FrameworkElement, object>();

		/// <summary>
		/// Map of a popup view and its natural height before auto-ajustement (used to restore height when space is available).
		/// </summary>
		private readonly IDictionary<FrameworkElement, double> _popupNaturalHeights = new Dictionary<FrameworkElement, double>();

		// the z-index of the views currently presented in the container will start from this value
		private int _currentIndex = int.MinValue;

		/// <summary>
		/// The single browser window reused by ShowWindow; cleared when it closes or on a
		/// CloseSecondaryWindowPresentationHint.
		/// </summary>
		private EmbeddedWebBrowserView? _secondaryWindow;

		private IDeviceInfo _deviceInfo => _deviceInfoInstance.Value;
		private ApplicationService _applicationService => _applicationServiceInstance.Value;

		/// <summary>
		/// Static, so subscribers see events from every presenter instance; InnerClose feeds
		/// WillDisappearSubject and ShowNextInStack feeds WillAppearSubject.
		/// </summary>
		private static readonly ISubject<MvxWpfView> WillAppearSubject = new Subject<MvxWpfView>();
		private static readonly ISubject<MvxWpfView> WillDisappearSubject = new Subject<MvxWpfView>();

		public WpfViewPresenter(ContentControl contentControl) : base(contentControl)
		{
			// The null-forgiving operator assumes the root content control contains a Grid named
			// "Container".
			_viewContainer = contentControl.FindChildControl<Grid>("Container")!;
			// Lets tracked popups follow the container when it resizes.
			_viewContainer.SizeChanged += ViewContainer_SizeChanged;
		}

		/// <summary>
		/// Walks the back stack from the top down and removes views until it reaches one whose
		/// DataContext is an instance of the given type; that view and all below it stay. For [A,
		/// B, C] with A's type, C then B are removed. If nothing matches, every view is removed. No
		/// will-disappear event is published and the new top is not re-enabled here.
		/// </summary>
		private void ClearTopIfNeeded(Type viewModelToClearUpTo)
		{
			if (viewModelToClearUpTo == null) return;
			// ToArray fixes the list before Children is modified, since BackStack enumerates
			// Children lazily.
			foreach (var view in BackStack.OfType<MvxWpfView>().Reverse().TakeWhile(view => !viewModelToClearUpTo.IsInstanceOfType(view.DataContext))
				.ToArray())
			{
				var viewModel = view.DataContext as BaseViewModel;
				// Order matters: the view model hears it will disappear, the view leaves the tree,
				// then the view model is told it closed, disposed, and unhooked from the view.
				viewModel?.ViewWillDisappear();
				_viewContainer.Children.Remove(view);
				viewModel?.ViewClosed();
				viewModel?.DisposeIfDisposable();
				view.DataContext = null;
			}
		}

		/// <summary>
		/// Hints are checked in sequence. Some return early. Close-secondary-window,
		/// close-all-modals and the two share hints act and then still fall through to
		/// base.ChangePresentation.
		/// </summary>
		public override Task<bool> ChangePresentation(MvxPresentationHint hint)
		{
			if (hint is CloseSecondaryWindowPresentationHint)
			{
				_secondaryWindow?.Close();
				_secondaryWindow = null;
			}

			// Both show hints first trim the stack down to the requested view model type, then
			// show the request through the base Show.
			if (hint is ShowViewModelAndClearTopHint clearAll)
			{
				ClearTopIfNeeded(clearAll.ViewModelToClearUpTo);
				return Show(clearAll.MvxViewModelRequest);
			}

			if (hint is ShowModalViewModelHint showModal)
			{
				ClearTopIfNeeded(showModal.ViewModelToClearUpTo);
				return Show(showModal.MvxViewModelRequest);
			}

			if (hint is MvxCloseContextPresentationHint closeContext)
			{
				// A context close from this hint closes every view in that context, not just the
				// top one.
				return CloseByContext(closeContext.ContextToClose, clearstack: true);
			}

			if (hint is MvxClosePresentationHint closeHint)
			{
				return Close(closeHint.ViewModelToClose);
			}

			if (hint is CloseAllModalPresentationHint)
			{
				// Only publishes the message; handling is left to subscribers, and the hint
				// continues on to the base presenter.
				Mvx.IoCProvider!.Resolve<IMvxMessenger>().Publish(new CloseAllModals(this));
			}

			if (hint is ShowInPopoverContextHint showPopover)
			{
				// The view is appended to its context list before the anchor is chosen, so the
				// anchor is the entry just before it.
				var view = Mvx.IoCProvider!.Resolve<IMvxWpfViewLoader>().CreateView(showPopover.MvxViewModelRequest);
				PrepareContextNavigationStackIfNeeded(showPopover.Context, view);

				var context = _contextPopup[showPopover.Context];
				// For [X, Y] the index Count - 2 is 0, giving X. With only [Y], index -1 yields
				// null and First() falls back to Y itself. The context must be non-blank, or the
				// lookup above finds no list.
				var contextBackstackView = context.ElementAtOrDefault(context.Count - 2) ?? context.First();

				if (contextBackstackView is IUsePopupContainerForPlacement)
				{
					// Views that opt in are replaced as anchor by their own popup container.
					contextBackstackView = ((UserControl)contextBackstackView).GetPopupContainer();
				}

				ShowPopupOverContextBackstackView(view, contextBackstackView!);
				return Task.FromResult(true);
			}

			if (hint is ShowPopoverViewModelHint showPopoverVM)
			{
				// If the context already has a list, no new view is created; its last view is
				// raised above everything by taking the next z-index.
				if (!string.IsNullOrWhiteSpace(showPopoverVM.Context) && _contextPopup.ContainsKey(showPopoverVM.Context))
				{
					var parent = _contextPopup[showPopoverVM.Context].Last();
					Panel.SetZIndex(parent, _currentIndex++);
					return Task.FromResult(true);
				}

				var view = Mvx.IoCProvider!.Resolve<IMvxWpfViewLoader>().CreateView(showPopoverVM.MvxViewModelRequest);
				// The cast requires the loader to return an IMvxView.
				var view2 = (IMvxView)view;

				PrepareContextNavigationStackIfNeeded(showPopoverVM.Context, view);

				//DataContext is not set at this point so we can 'blindly' assume that we have the right ViewModel type available here.
				view2.ViewModel.TrySetCallingViewModel(showPopoverVM.CallingViewModel);

				//set the calling on the popups (each should be still handling triggers itself)
				if (view2.ViewModel is IHasCallingView vm)
				{
					vm.CallingView = showPopoverVM.OriginatingView;
				}

				//add support for WorkflowService if requested
				var viewModelInterface = view2.ViewModel.GetType().GetInterfaces().FirstOrDefault(x =>
					x.IsGenericType && x.GetGenericTypeDefinition() == typeof(IHasAwaitableWorkflowService<>));
				if (viewModelInterface != null)
				{
					var awaitableWorkflowService = showPopoverVM.AwaitableWorkflowService;
					if (awaitableWorkflowService != null)
						viewModelInterface.GetProperty(nameof(IHasAwaitableWorkflowService<AwaitableWorkflowService>.AwaitableWorkflowService))?.SetValue(view2.ViewModel, awaitableWorkflowService);
				}

				// try to find UIElement with the given name if no origin is provided
				var originatingView = showPopoverVM.OriginatingView;
				// Without an explicit origin, a view naming a placement element has that element
				// looked up in the container.
				var elementName = (view as IPlacementElement)?.ElementName;
				if (originatingView == null && !string.IsNullOrWhiteSpace(elementName))
					originatingView = _viewContainer.FindChildControl<FrameworkElement>(elementName);

				// With no origin the popup is shown unpositioned and is never tracked, so no
				// Loaded or resize repositioning happens.
				if (originatingView == null)
				{
					PresentPopup(view);
					return Task.FromResult(true);
				}

				// Measuring against the container size gives DesiredSize a value before the popup
				// has an actual size.
				view.Measure(_viewContainer.RenderSize);
				view.UpdateLayout();

				// Popup_Loaded does the first positioning and relies on the origin registered just
				// below.
				view.Loaded += Popup_Loaded;
				view.Unloaded += Popup_Unloaded;
				// The stored origin may be a FrameworkElement or a Rect; GetPositionalRect handles
				// both.
				_popupsOriginatingViews[view] = originatingView;

				// Uses the hint's origin, not the name-based fallback, so IContextMenuData only
				// receives a value when the origin was passed explicitly.
				var frameworkElement = showPopoverVM.OriginatingView as FrameworkElement;

				/* Support the first hint of ContextMenuManager.DataContext Attached property (special cases of values stored in the view controller) */
				var contextMenuDataInterface = view2.ViewModel.GetType().GetInterfaces().FirstOrDefault(x =>
					x.IsGenericType && x.GetGenericTypeDefinition() == typeof(IContextMenuData<>));
				if (contextMenuDataInterface != null && frameworkElement != null)
				{
					// The interface's "Value" property receives the origin element's DataContext.
					contextMenuDataInterface.GetProperty("Value")?.SetValue(view2.ViewModel, frameworkElement.DataContext);
				}

				PresentPopup(view);

				return Task.FromResult(true);
			}

			if (hint is PopViewHint popViewHint)
			{
				// The count comes from the request's parameter values; a count of 0 is treated as
				// 1.
				var numberOfViewsToPop = int.Parse(popViewHint.MvxViewModelRequest.ParameterValues[PopViewHint.NumberOfViewsToPop]);
				if (numberOfViewsToPop == 0) numberOfViewsToPop = 1;

				var viewsToPop = BackStack.Where(v => v is MvxWpfView);
				IEnumerable<FrameworkElement> viewsToClose;

				if (popViewHint.Context == null)
				{
					// For back stack [A, B, C, D]: ClearAllExceptFirst closes B, C and D;
					// otherwise a count of 2 closes D then C.
					viewsToClose = popViewHint.ClearAllExceptFirst ? viewsToPop.Skip(1) : viewsToPop.Reverse().Take(numberOfViewsToPop);
				}
				else
				{
					var context = _contextPopup[popViewHint.Context];
					// The context variant works on the context list in insertion order instead of
					// the back stack.
					viewsToClose = popViewHint.ClearAllExceptFirst ? context.Skip(1) : context.Reverse().Take(numberOfViewsToPop);
				}

				// Materialized before closing, since Close removes children while viewsToClose is
				// still lazily based on them.
				var vms = viewsToClose.Select(c => c.DataContext as BaseViewModel).Where(vm => vm != null).ToArray();

				foreach (var vm in vms)
				{
					// Only the last view model closed lets the newly exposed view raise
					// will-appear, so intermediate views are not re-enabled and announced.
					Close(vm!, skipWillAppear: vm != vms.Last()); //skipWillAppear = true will prevent IsEnabled = true
				}

				return Task.FromResult(true);
			}

			if (hint is ShowShareFilePopoverViewModelHint showSharePopoverVM)
			{
				_deviceInfo.SaveFileAs(showSharePopoverVM.FilePath, showSharePopoverVM.FileName, showSharePopoverVM.FileType);
				// Runs right after SaveFileAs returns, then the hint falls through to the base
				// presenter.
				showSharePopoverVM.CompletionHandler?.Invoke();
			}

			if (hint is ShowShareMessagePopoverViewModelHint showShareEmailPopoverVM)
			{
				_applicationService
					.SendEmail(showShareEmailPopoverVM.Subject, showShareEmailPopoverVM.Message, null, "Attachment", "loading_please_wait")
					.FireAndForget();
				// The email task is not awaited, so the completion handler runs before sending
				// finishes.
				showShareEmailPopoverVM.CompletionHandler?.Invoke();
			}

			return base.ChangePresentation(hint);
		}

		/// <summary>
		/// Places a context popup's container at the anchor's top-left, sizes it to the anchor
		/// unless size is bound, and clamps it inside the container.
		/// </summary>
		private void ShowPopupOverContextBackstackView(FrameworkElement viewContent, FrameworkElement contextBackstackView)
		{
			var popupContainer = ((UserControl)viewContent).GetPopupContainer();
			// The anchor's origin is computed in container coordinates before the popup's layout
			// is changed.
			var viewOriginingPosition = contextBackstackView.TranslatePoint(new Point(0, 0), _viewContainer);

			if (popupContainer == null)
			{
				PresentPopup(viewContent);
				return;
			}

			if (contextBackstackView.Effect is DropShadowEffect)
			{
				// When the anchor already has a DropShadowEffect, the popup container's own effect
				// is removed.
				popupContainer.Effect = null;
			}

			// Top-left alignment makes the translate offsets count from the container's top-left
			// corner.
			popupContainer.VerticalAlignment = VerticalAlignment.Top;
			popupContainer.HorizontalAlignment = HorizontalAlignment.Left;

			// Assigning a local value would replace a binding, so the anchor's size is copied only
			// to unbound dimensions.
			if (contextBackstackView != popupContainer)
			{
				var heightBinding = BindingOperations.GetBindingBase(popupContainer, FrameworkElement.HeightProperty);
				var widthBinding = BindingOperations.GetBindingBase(popupContainer, FrameworkElement.WidthProperty);

				if (heightBinding == null)
					popupContainer.Height = contextBackstackView.ActualHeight;

				if (widthBinding == null)
					popupContainer.Width = contextBackstackView.ActualWidth;
			}

			// Measure and UpdateLayout give DesiredSize, which the clamps below use.
			popupContainer.Measure(_viewContainer.RenderSize);
			popupContainer.UpdateLayout();

			var posx = viewOriginingPosition.X;
			// X from 0 to just under 5 snaps to 0. Then a popup 300 wide at X 600 in an 800-wide
			// container moves to 500. The right clamp runs last, so it wins.
			if (posx - PositionalOffset < 0) posx = 0;
			if (posx + popupContainer.DesiredSize.Width > _viewContainer.ActualWidth) posx = _viewContainer.ActualWidth - popupContainer.DesiredSize.Width;

			var posy = viewOriginingPosition.Y;
			// Y is clamped at 0 with no offset, then pulled up so the bottom edge fits.
			if (posy < 0) posy = 0;
			if (posy + popupContainer.DesiredSize.Height > _viewContainer.ActualHeight)
				posy = _viewContainer.ActualHeight - popupContainer.DesiredSize.Height;

			// A fresh TranslateTransform replaces any earlier transform; later positioning reads
			// its matrix value.
			popupContainer.RenderTransform = new TranslateTransform(posx, posy);

			PresentPopup(viewContent);
		}

		/// <summary>
		/// Keeps tracked popups in place on resize. Left-of popups shift by the width change and
		/// re-snap beside their origin. Above-of popups shift by the height change.
		/// AdjustPopupPosition then handles only the axes not already set. Example: the width grows
		/// by 200 and OffsetX 600 becomes 800. With origin X 900 and popup width 250, the offset is
		/// 900 - (800 + 250 + 5) = -155, so OffsetX ends at 645.
		/// </summary>
		private void ViewContainer_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			var widthDelta = e.NewSize.Width - e.PreviousSize.Width;
			foreach (var popupOrigin in _popupsOriginatingViews)
			{
				var popupContainer = ((UserControl)popupOrigin.Key).GetPopupContainer();
				if (popupContainer == null)
					continue;

				// Matrix is a struct copy; changes take effect only when reassigned as a new
				// MatrixTransform.
				var transform = popupContainer.RenderTransform.Value;
				popupContainer.UpdateLayout();

				var refreshPosX = true;
				if (popupOrigin.Key is IRelativeLeftOf)
				{
					transform.Translate(widthDelta, 0);
					// When the origin element sits in a Viewbox, that Viewbox's bounds are the
					// reference.
					var viewbox = (popupOrigin.Value as FrameworkElement)?.FindParentControl<Viewbox>(null);
					Rect? bounds = null;
					if (viewbox != null)
					{
						viewbox.UpdateLayout();
						bounds = GetPositionalRect((FrameworkElement)viewbox);
					}
					else if (popupOrigin.Value is Rect rect)
					{
						bounds = rect;
					}

					if (bounds.HasValue)
					{
						var offset = bounds.Value.X - (transform.OffsetX + popupContainer.ActualWidth + PositionalOffset);
						transform.Translate(offset, 0);
					}

					popupContainer.RenderTransform = new MatrixTransform(transform);
					refreshPosX = false;
				}

				var refreshPosY = true;
				if (popupOrigin.Key is IRelativeAboveOf)
				{
					transform.Translate(0, e.NewSize.Height - e.PreviousSize.Height);
					popupContainer.RenderTransform = new MatrixTransform(transform);
					refreshPosY = false;
				}

				AdjustPopupPosition(popupOrigin.Key, popupOrigin.Value, refreshPosX, refreshPosY);
			}
		}

		/// <summary>
		/// Async void handler: waits 100 ms after Loaded, then calls ReadyAsync through Safe; views
		/// without a BaseViewModel are skipped.
		/// </summary>
		private async void View_Loaded(object sender, RoutedEventArgs e)
		{
			var frameworkElement = (FrameworkElement)sender;
			if (!(frameworkElement.DataContext is BaseViewModel vm)) return;
			await Task.Delay(TimeSpan.FromMilliseconds(100));
			await vm.ReadyAsync().Safe();
		}

		/// <summary>
		/// Detaching both handlers means ReadyAsync runs once per presentation; Present and
		/// PresentPopup subscribe again each time.
		/// </summary>
		private void View_Unloaded(object sender, RoutedEventArgs routedEventArgs)
		{
			var frameworkfElement = (FrameworkElement)sender;
			frameworkfElement.Unloaded -= View_Unloaded;
			frameworkfElement.Loaded -= View_Loaded;
		}

		/// <summary>
		/// The indexer expects the popup to be registered, which ChangePresentation does before
		/// presenting it. Later size changes re-run positioning unless the container has a
		/// HyperlinkPopupMoveBehavior.
		/// </summary>
		private void Popup_Loaded(object sender, RoutedEventArgs e)
		{
			var popup = (FrameworkElement)sender;
			AdjustPopupPosition(popup, _popupsOriginatingViews[popup]);

			var popupContainer = ((UserControl)popup).GetPopupContainer();
			if (popupContainer is not null && Microsoft.Xaml.Behaviors.Interaction.GetBehaviors(popupContainer).OfType<HyperlinkPopupMoveBehavior>().None())
			{
				popupContainer.SizeChanged += (_, args) =>
				{
					// The lookup makes the handler a no-op once Popup_Unloaded has dropped the
					// popup.
					if (_popupsOriginatingViews.TryGetValue(popup, out var originValue))
					{
						AdjustPopupPosition(popup, originValue);
					}
				};
			}
		}

		/// <summary>
		/// Drops the origin and the stored natural height, so a later load starts from scratch.
		/// </summary>
		private void Popup_Unloaded(object sender, RoutedEventArgs e)
		{
			if (!(sender is FrameworkElement popup))
				return;

			popup.Loaded -= Popup_Loaded;
			popup.Unloaded -= Popup_Unloaded;
			_popupsOriginatingViews.Remove(popup);
			_popupNaturalHeights.Remove(popup);
		}

		/// <summary>
		/// Turns the origin into container coordinates, then applies, in order, every placement
		/// interface the popup implements. A later block overrides an earlier one on the same axis.
		/// The flags let SizeChanged keep an axis it already set.
		/// </summary>
		private void AdjustPopupPosition(FrameworkElement popup, object originatingView,
			bool refreshPosX = true, bool refreshPosY = true)
		{
			//use the TranslatableView for coordinates calculations
			var bounds = GetPositionalRect(originatingView);
			var translatableView = ((UserControl)popup).GetPopupContainer();
			if (translatableView == null)
				return;

			// A null RenderTransform starts from the identity matrix.
			var transform = translatableView.RenderTransform?.Value ?? Matrix.Identity;

			if (popup is IHorizontalCenterPopup && refreshPosX)
			{
				// Before layout, ActualWidth is 0, so DesiredSize stands in.
				var width = Math.Abs(translatableView.ActualWidth) < double.Epsilon
					? translatableView.DesiredSize.Width
					: translatableView.ActualWidth;
				var offsetPopover = width / 2;
				var offsetOrigin = bounds.Width / 2;

				//check left and right of view for popup positioned relative to origin
				var positionForPopup = bounds.X + offsetOrigin - offsetPopover;
				if (positionForPopup < 0)
					positionForPopup = PositionalOffset;

				// On right overflow: pin 5 from the right if that stays at or right of the
				// origin's X; else align left edges if the popup fits within the origin; else pin
				// right if the origin ends left of the margin; else align right edges.
				if (positionForPopup + width > _viewContainer.ActualWidth)
				{
					if (_viewContainer.ActualWidth - width - PositionalOffset >= bounds.X)
						positionForPopup = _viewContainer.ActualWidth - width - PositionalOffset;
					else if (width <= bounds.Width)
						positionForPopup = bounds.X;
					else if (_viewContainer.ActualWidth - PositionalOffset > bounds.X + bounds.Width)
						positionForPopup = _viewContainer.ActualWidth - width - PositionalOffset;
					else
						positionForPopup = bounds.X + bounds.Width - width;
				}

				transform.OffsetX = positionForPopup;
				translatableView.RenderTransform = new MatrixTransform(transform);
			}

			// Vertical twin of the horizontal centering, using heights and Y.
			if (popup is IVerticalCenterPopup && refreshPosY)
			{
				var height = Math.Abs(translatableView.ActualHeight) < double.Epsilon
					? translatableView.DesiredSize.Height
					: translatableView.ActualHeight;
				var offsetPopover = height / 2;
				var offsetOrigin = bounds.Height / 2;

				//check top and bottom of view for popup positioned relative to origin
				var positionForPopup = bounds.Y - offsetPopover + offsetOrigin;
				if (positionForPopup < 0)
					positionForPopup = PositionalOffset;
				if (positionForPopup + height > _viewContainer.ActualHeight)
				{
					if (_viewContainer.ActualHeight - height - PositionalOffset >= bounds.Y)
						positionForPopup = _viewContainer.ActualHeight - height - PositionalOffset;
					else if (height <= bounds.Height)
						positionForPopup = bounds.Y;
					else if (_viewContainer.ActualHeight - PositionalOffset > bounds.Y + bounds.Height)
						positionForPopup = _viewContainer.ActualHeight - height - PositionalOffset;
					else
						positionForPopup = bounds.Y + bounds.Height - height;
				}

				transform.OffsetY = positionForPopup;
				translatableView.RenderTransform = new MatrixTransform(transform);
			}

			if (popup is IRelativeLeftOf && refreshPosX)
			{
				var width = Math.Abs(translatableView.ActualWidth) < double.Epsilon
					? translatableView.DesiredSize.Width
					: translatableView.ActualWidth;

				//check left of view for popup positioned relative to origin
				var positionForPopup = bounds.X - width - PositionalOffset;
				if (positionForPopup < 0)
					positionForPopup = bounds.X + bounds.Width + PositionalOffset;
				if (positionForPopup + width + PositionalOffset > _viewContainer.ActualWidth)
					positionForPopup = _viewContainer.ActualWidth - width - PositionalOffset;

				transform.OffsetX = positionForPopup;
				translatableView.RenderTransform = new MatrixTransform(transform);

				if (popup is CalibrationAndRatioView)
				{
					// Logs the inputs and result at Warn level each time this view type is placed
					// left of its origin.
					LannoDor.Logging.LoggerFactoryExtensions.GetLogger(nameof(WpfViewPresenter)).Warn("CalibrationAndRatioView Popup IRelativeLeftOf positioned using " +
						$"TranslatableView.ActualWidth={translatableView.ActualWidth}, TranslatableView.DesiredSize.Width={translatableView.DesiredSize.Width}, " +
						$"Width={width}, Bounds={bounds}, ViewContainerWidth={_viewContainer.ActualWidth} " +
						$"yields PositionForPopup={positionForPopup}");
				}
			}

			if (popup is IRelativeRightOf && refreshPosX)
			{
				var width = Math.Abs(translatableView.ActualWidth) < double.Epsilon
					? translatableView.DesiredSize.Width
					: translatableView.ActualWidth;

				//check right of view for popup positioned relative to origin
				var positionForPopup = bounds.Right + PositionalOffset;
				if (positionForPopup - PositionalOffset < 0)
					positionForPopup = PositionalOffset;
				if (positionForPopup + width + PositionalOffset > _viewContainer.ActualWidth)
					positionForPopup = bounds.X - PositionalOffset - width;

				transform.OffsetX = positionForPopup;
				translatableView.RenderTransform = new MatrixTransform(transform);
			}

			if (popup is IRelativeAboveOf && refreshPosY)
			{
				var height = Math.Abs(translatableView.ActualHeight) < double.Epsilon
					? translatableView.DesiredSize.Height
					: translatableView.ActualHeight;

				//check above of view for popup
				var positionForPopup = bounds.Top - height;
				if (positionForPopup < 0)
					positionForPopup = PositionalOffset;
				if (positionForPopup + translatableView.DesiredSize.Height > _viewContainer.ActualHeight)
					positionForPopup = _viewContainer.ActualHeight - translatableView.DesiredSize.Height - PositionalOffset;

				transform.OffsetY = positionForPopup - 10;
				translatableView.RenderTransform = new MatrixTransform(transform);
			}

			if (popup is IRelativeBelowOf && refreshPosY)
			{
				// Update desired height on first load.
				if (popup is not IAutoAjustHeight || double.IsPositiveInfinity(translatableView.MaxHeight) || !_popupNaturalHeights.ContainsKey(popup))
				{
					_popupNaturalHeights[popup] = translatableView.DesiredSize.Height;
				}
				var height = _popupNaturalHeights[popup];

				// check below of view for popup
				var positionForPopup = bounds.Bottom - PositionalOffset;
				if (positionForPopup < 0)
					positionForPopup = PositionalOffset;
				if (positionForPopup + height > _viewContainer.ActualHeight)
					positionForPopup = _viewContainer.ActualHeight - height - PositionalOffset;

				// Limit y-axis.
				if (popup is not IAutoAjustHeight)
					positionForPopup = Math.Max(PositionalOffset, positionForPopup);

				// For auto-adjusting popups, moving up is undone and MaxHeight shrinks. Container
				// 600, origin bottom 400 and height 300: 395 overflows to 295, offset 105,
				// position 395, MaxHeight 190.
				if (positionForPopup < bounds.Bottom - PositionalOffset && popup is IAutoAjustHeight)
				{
					// Adjust height.
					var offset = bounds.Bottom - positionForPopup;
					positionForPopup = bounds.Bottom - PositionalOffset;
					translatableView.MaxHeight = height - offset - PositionalOffset;
				}
				else if (popup is IAutoAjustHeight)
				{
					// Rollback.
					translatableView.MaxHeight = double.PositiveInfinity;
				}

				transform.OffsetY = positionForPopup;
				translatableView.RenderTransform = new MatrixTransform(transform);
			}

			if (popup is IRelativeAlignWithRightOf && refreshPosX)
			{
				// Right edges aligned with the origin.
				var positionForPopup = bounds.Right - translatableView.DesiredSize.Width;
				transform.OffsetX = positionForPopup;
				translatableView.RenderTransform = new MatrixTransform(transform);
			}

			if (popup is IRelativeAlignWithLeftOf && refreshPosX)
			{
				// Left edges aligned with the origin.
				var positionForPopup = bounds.Left;
				transform.OffsetX = positionForPopup;
				translatableView.RenderTransform = new MatrixTransform(transform);
			}

			// Bottom edges aligned, chosen by interface or by the VerticalAlign value.
			if ((popup is IRelativeAlignWithBottomOf or IRelativeVeritcalAlign { VerticalAlign: VerticalAlignWith.BottomOf })
				&& refreshPosY)
			{
				var positionForPopup = bounds.Bottom - translatableView.DesiredSize.Height;
				transform.OffsetY = positionForPopup;
				translatableView.RenderTransform = new MatrixTransform(transform);
			}

			// Top edges aligned, chosen the same way.
			if ((popup is IRelativeAlignWithTopOf or IRelativeVeritcalAlign { VerticalAlign: VerticalAlignWith.TopOf })
				&& refreshPosY)
			{
				var positionForPopup = bounds.Y;
				transform.OffsetY = positionForPopup;
				translatableView.RenderTransform = new MatrixTransform(transform);
			}

			// Final guard, run after every vertical rule: pulls the popup up to end 5 above the
			// container bottom, never above 0.
			if ((popup as IKeepInsideContainerVertically)?.KeepInsideContainerVertically == true && refreshPosY)
			{
				var popupHeight = Math.Abs(translatableView.ActualHeight) < double.Epsilon
					? translatableView.DesiredSize.Height
					: translatableView.ActualHeight;
				if (transform.OffsetY + popupHeight + PositionalOffset > _viewContainer.ActualHeight)
				{
					transform.OffsetY = Math.Max(0, _viewContainer.ActualHeight - popupHeight - PositionalOffset);
					translatableView.RenderTransform = new MatrixTransform(transform);
				}
			}
		}

		/// <summary>
		/// Content controls are measured by a child found with FindChildControl. If none is found,
		/// the lookup is retried on the current dispatcher at Input priority, letting queued Render
		/// and Loaded work run first. The result is default, 0,0,0,0, if still nothing is found.
		/// </summary>
		private Rect GetPositionalRect(object originatingView)
		{
			if (originatingView is ContentControl contentControl)
			{
				return GetPositionalRect(contentControl)
					?? Dispatcher.CurrentDispatcher.Invoke(() => GetPositionalRect(contentControl), DispatcherPriority.Input)
					?? default;
			}

			if (originatingView is FrameworkElement frameworkElement)
			{
				return GetPositionalRect(frameworkElement);
			}

			// A Rect origin is used as is; any other object gives a zero rectangle.
			return originatingView as Rect? ?? default;
		}
		private Rect? GetPositionalRect(ContentControl contentControl)
		{
			var control = contentControl.FindChildControl<FrameworkElement>("");
			return control is not null ? GetPositionalRect(control) : null;
		}
		/// <summary>
		/// Both corners are mapped into container coordinates; Rect from two points normalizes them
		/// into a positive size.
		/// </summary>
		private Rect GetPositionalRect(FrameworkElement element)
		{
			var topLeft = element.TranslatePoint(new Point(0, 0), _viewContainer);
			var bottomRight = element.TranslatePoint(new Point(element.ActualWidth, element.ActualHeight), _viewContainer);
			return new Rect(topLeft, bottomRight);
		}

		/// <summary>
		/// Appends the view to the context's list, creating it on first use; blank contexts are
		/// ignored.
		/// </summary>
		private void PrepareContextNavigationStackIfNeeded(string context, FrameworkElement viewContent)
		{
			if (string.IsNullOrWhiteSpace(context))
				return;

			var exist = _contextPopup.ContainsKey(context);
			var stack = exist ? _contextPopup[context] : new List<FrameworkElement>();
			stack.Add(viewContent);

			if (!exist)
				_contextPopup.Add(context, stack);
		}

		/// <summary>
		/// Closes the whole context or only its top view, then re-enables the new top of the back
		/// stack. It returns true only when the context became empty and was removed. Closing the
		/// top of [X, Y] leaves X and returns false.
		/// </summary>
		private Task<bool> CloseByContext(string context, bool clearstack = false)
		{
			if (!_contextPopup.ContainsKey(context))
				return Task.FromResult(false);

			var contextBackstack = _contextPopup[context];
			if (clearstack)
			{
				// Only MvxWpfView entries are closed, though Clear empties the whole list.
				foreach (var view in contextBackstack.OfType<MvxWpfView>().ToArray())
				{
					InnerClose(view);
				}

				ShowNextInStack(skipWillAppear: false, isPreventPreviousViewDisabling: false);
				contextBackstack.Clear();
			}
			else
			{
				var view = (MvxWpfView)contextBackstack.Last();
				contextBackstack.Remove(view);
				InnerClose(view);
				ShowNextInStack(skipWillAppear: false, isPreventPreviousViewDisabling: view is IPreventPreviousViewDisabling);
			}

			if (contextBackstack.Any())
				return Task.FromResult(false);

			_contextPopup.Remove(context);
			return Task.FromResult(true);
		}

		/// <summary>
		/// Finds the view bound to the view model. If it belongs to a context, that context's top
		/// view is popped first. Then the view is closed and the next one shown. It returns false
		/// when no view has that DataContext.
		/// </summary>
		private Task<bool> Close(IMvxViewModel viewModelToClose, bool skipWillAppear = false)
		{
			var element = BackStack.OfType<MvxWpfView>().FirstOrDefault(e => e.DataContext == viewModelToClose);
			if (element == null)
				return Task.FromResult(false);

			var context = _contextPopup
				.Where(contextStack => contextStack.Value.Any(p => element == p)).Select(contextStack => contextStack.Key)
				.FirstOrDefault();

			if (!string.IsNullOrWhiteSpace(context))
				CloseByContext(context);

			InnerClose(element);

			if (viewModelToClose is DocumentViewerViewModel)
			{
				// After a document viewer closes, the counter restarts and remaining views are
				// renumbered from int.MinValue in child order, hyperlink popups are hidden, and
				// DoEvents lets queued dispatcher work run.
				_currentIndex = int.MinValue;
				foreach (var view in BackStack.OfType<MvxWpfView>())
				{
					if (view is HyperlinkPopupView)
						view.Visibility = Visibility.Collapsed;
					else
						Panel.SetZIndex(view, _currentIndex++);
				}

				Mvx.IoCProvider!.Resolve<IMvxMessenger>().Publish(new CloseAllPopups(this));
				Dispatcher.CurrentDispatcher.DoEvents();
			}

			ShowNextInStack(skipWillAppear, element is IPreventPreviousViewDisabling);

			return Task.FromResult(true);
		}

		/// <summary>
		/// Enables the new top if it was disabled. If it was already enabled (a popup was closed),
		/// the focusability that PresentPopup removed is restored, unless the closed view kept the
		/// previous view active. Will-appear runs only when not skipped, the view was disabled, and
		/// it does not itself prevent disabling. With an empty stack, subscribers receive null.
		/// </summary>
		private void ShowNextInStack(bool skipWillAppear, bool isPreventPreviousViewDisabling)
		{
			var newTopView = BackStack.OfType<MvxWpfView>().LastOrDefault();

			var alreadyEnabled = newTopView?.IsEnabled ?? false;
			if (newTopView != null && !alreadyEnabled)
				newTopView.IsEnabled = true;
			else if (newTopView != null && !isPreventPreviousViewDisabling)
			{
				newTopView.ChangeFocusableForElements<TextBox>(isFocusable: true);
				newTopView.ChangeFocusableForElements<PasswordBox>(isFocusable: true);
				newTopView.ChangeFocusableForElements<Button>(isFocusable: true);
			}

			if (newTopView != null)
				newTopView.AutoFocus();

			if (skipWillAppear || alreadyEnabled) return;

			if (newTopView is IPreventPreviousViewDisabling) return;

			(newTopView?.DataContext as BaseViewModel)?.ViewWillAppear();
			WillAppearSubject.OnNext(newTopView!);
		}

		public static IObservable<MvxWpfView> ObserveWillDisappear() => WillDisappearSubject;

		public static IObservable<MvxWpfView> ObserveWillAppear() => WillAppearSubject;

		/// <summary>
		/// The same teardown as ClearTopIfNeeded, plus the will-disappear event before removal.
		/// </summary>
		private void InnerClose(MvxWpfView element)
		{
			var viewModel = element.DataContext as BaseViewModel;
			viewModel?.ViewWillDisappear();
			WillDisappearSubject.OnNext(element);
			_viewContainer.Children.Remove(element);
			viewModel?.ViewClosed();
			viewModel?.DisposeIfDisposable();
			element.DataContext = null;
		}

		/// <summary>
		/// Bottom view first; lazily enumerated, so results change as Children changes.
		/// </summary>
		public IEnumerable<FrameworkElement> BackStack => _viewContainer.Children.OfType<FrameworkElement>();

		/// <summary>
		/// Raises the element only when the highest-z MvxWpfView is a different element; an empty
		/// stack does nothing.
		/// </summary>
		public void BringToTheFront(FrameworkElement frameworkElement)
		{
			var itemPerHierarchy =
				BackStack.OfType<MvxWpfView>().Select(element => new { Element = element, ZIndex = Panel.GetZIndex(element) })
					.OrderByDescending(e => e.ZIndex);

			var firstItem = itemPerHierarchy.FirstOrDefault();
			if (firstItem == null || firstItem.Element == frameworkElement) return;
			Panel.SetZIndex(frameworkElement, _currentIndex++);
		}

		/// <summary>
		/// Used when a view type has no presentation attribute: Window subclasses are shown as
		/// windows, all others as content.
		/// </summary>
		public override MvxBasePresentationAttribute CreatePresentationAttribute(Type viewModelType, Type viewType)
		{
			if (viewType.IsSubclassOf(typeof(Window)))
			{
				MvxLogHost.Default?.Log(Microsoft.Extensions.Logging.LogLevel.Trace, "PresentationAttribute not found for {ViewTypeName}. " +
					"Assuming window presentation", viewType.Name);
				return new MvxWindowPresentationAttribute
				{
					ViewModelType = viewModelType,
					ViewType = viewType
				};
			}

			MvxLogHost.Default?.Log(Microsoft.Extensions.Logging.LogLevel.Trace, "PresentationAttribute not found for {ViewTypeName}." +
				" Assuming content presentation", viewType.Name);
			return new MvxContentPresentationAttribute
			{
				ViewType = viewType,
				ViewModelType = viewModelType
			};
		}

		protected override Task<bool> ShowWindow(FrameworkElement element, MvxWindowPresentationAttribute attribute, MvxViewModelRequest request)
		{
			// The browser window is created once and reused; a fresh one is shown when none exists
			// or the previous one is no longer loaded.
			if (element is EmbeddedWebBrowserView)
			{
				var wb = element as EmbeddedWebBrowserView;

				if (_secondaryWindow == null || !_secondaryWindow.IsLoaded)
				{
					var mainWindow = Application.Current.MainWindow;
					// Offsets 50 from the main window's corner and sizes it 100 smaller, leaving a
					// 50 margin on each side.
					var point = GetWindowPosition(mainWindow);
					wb!.Left = point.X + 50;
					wb.Top = point.Y + 50;
					wb.Width = mainWindow.ActualWidth - 100;
					wb.Height = mainWindow.ActualHeight - 100;
					_secondaryWindow = wb;
					// Clearing the field on Closing makes the next request open a new window.
					_secondaryWindow.Closing += (sender, args) => { _secondaryWindow = null; };
					_secondaryWindow.Show();
					return base.ShowWindow(element, attribute, request);
				}

				// The newly created view is not shown; only its Url is passed to the existing
				// window.
				_secondaryWindow.Url = wb!.Url;
				_secondaryWindow.WindowState = WindowState.Normal;
				_secondaryWindow.Activate();
				// Toggling Topmost brings the window above others without leaving it pinned there.
				_secondaryWindow.Topmost = true;
				_secondaryWindow.Topmost = false;
				_secondaryWindow.Focus();
				return Task.FromResult(true);
			}

			return base.ShowWindow(element, attribute, request);
		}

		protected override Task<bool> ShowContentView(FrameworkElement element, MvxContentPresentationAttribute attribute, MvxViewModelRequest request)
		{
			// Content views go into the Grid stack instead of becoming the content control's
			// content.
			Present(element);
			return Task.FromResult(true);
		}

		protected override Task<bool> CloseContentView(IMvxViewModel toClose) => Close(toClose);

		/// <summary>
		/// Disables the current top view and announces its disappearance, unless the new view opts
		/// out. It tells the new view model it will appear, gives the view the next z-index and
		/// adds it last, making it the top of BackStack.
		/// </summary>
		public void Present(FrameworkElement frameworkElement)
		{
			frameworkElement.Loaded += View_Loaded;
			frameworkElement.Unloaded += View_Unloaded;

			// view at stack != undefined -> disable
			if (BackStack.OfType<MvxWpfView>().LastOrDefault() is { } topView && frameworkElement is not IPreventPreviousViewDisabling)
			{
				topView.IsEnabled = false;
				(topView.DataContext as BaseViewModel)?.ViewWillDisappear();
			}

			(frameworkElement.DataContext as BaseViewModel)?.ViewWillAppear(isNew: true);
			Panel.SetZIndex(frameworkElement, _currentIndex++);
			_viewContainer.Children.Add(frameworkElement);
		}

		private Point GetWindowPosition(Window window)
		{
			// A maximized window's Left and Top do not give its on-screen corner, so the working
			// area of its screen is used.
			if (window.WindowState == WindowState.Maximized)
			{
				var screen = Screen.FromHandle(new WindowInteropHelper(window).Handle);
				return new Point(screen.WorkingArea.Left, screen.WorkingArea.Top);
			}

			return new Point(window.Left, window.Top);
		}

		/// <summary>
		/// Unlike Present, the top view stays enabled, but its text boxes, password boxes and
		/// buttons stop taking focus until ShowNextInStack restores them. At least one MvxWpfView
		/// must already be in the container.
		/// </summary>
		public void PresentPopup(FrameworkElement frameworkElement)
		{
			frameworkElement.Loaded += View_Loaded;
			frameworkElement.Unloaded += View_Unloaded;

			// The top view is captured before the popup is added, which could itself become the
			// last MvxWpfView.
			var topView = _viewContainer.Children.OfType<MvxWpfView>().Last();

			(frameworkElement.DataContext as BaseViewModel)?.ViewWillAppear(isNew: true);
			Panel.SetZIndex(frameworkElement, _currentIndex++);
			_viewContainer.Children.Add(frameworkElement);

			if (topView is not IPreventPreviousViewDisabling)
			{
				topView.ChangeFocusableForElements<TextBox>(isFocusable: false);
				topView.ChangeFocusableForElements<PasswordBox>(isFocusable: false);
				topView.ChangeFocusableForElements<Button>(isFocusable: false);
			}

			// The popup takes focus so keyboard input leaves the view beneath.
			frameworkElement.Focusable = true;
			frameworkElement.Focus();
		}
	}
}
