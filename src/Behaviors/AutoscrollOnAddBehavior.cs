/*
 * Scrolls a ListView to the bottom or top whenever a ShouldScrollMessage arrives on the main
 * thread; the subscription lasts from attach to detach through AutoDisposeBehavior.
 */
using System.Windows.Controls;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using LannoDor.Core.Messages;
using LannoDor.Extensions;
using System.Reactive.Disposables;
using System.Windows.Threading;

namespace LannoDor.Behaviors
{
	public class AutoscrollOnAddBehavior : AutoDisposeBehavior<ListView>
	{
		private readonly IMvxMessenger _messenger = Mvx.IoCProvider!.Resolve<IMvxMessenger>();

		public override IDisposable StartAttach()
		{
			MvxSubscriptionToken token = _messenger.SubscribeOnMainThread<ShouldScrollMessage>(msg =>
			{
				if (AssociatedObject.FindChildControl<ScrollViewer>() is { } scrollViewer)
				{
					if (msg.ShouldScrollToBottom)
					{
						scrollViewer.ScrollToBottom();
					}
					else if (msg.ShouldScrollToTop)
					{
						// The scroll to top is queued at ContextIdle priority and waited on, so
						// pending higher-priority dispatcher work runs first.
						Dispatcher.Invoke(() =>
						{
							scrollViewer.ScrollToTop();
						}, DispatcherPriority.ContextIdle);
					}
				}
			});

			return Disposable.Create(() =>
			{
				_messenger.Unsubscribe<ShouldScrollMessage>(token);
			});
		}
	}
}
