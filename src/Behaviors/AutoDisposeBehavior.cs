using Microsoft.Xaml.Behaviors;
using System.Reactive.Disposables;
using System.Windows;

namespace LannoDor.Behaviors
{
	/// <summary>
	/// Base for behaviors whose subscriptions are built in StartAttach and torn down through one
	/// SerialDisposable.
	/// </summary>
	public abstract class AutoDisposeBehavior<T> : Behavior<T> where T : FrameworkElement
	{
		private readonly SerialDisposable _subscription = new ();

		/// <summary>
		/// Combine your subscribed objects into CompositeDisposable object
		/// and return (e.g.) CompositeDisposable.
		/// Be sure to create a new CompositeDisposable each time this method is called.
		/// It may sound cumbersome but it works the best with SerialDisposable.
		/// </summary>
		/// <returns>Disposable object</returns>
		public abstract IDisposable StartAttach();

		protected sealed override void OnAttached()
		{
			base.OnAttached();
			// Assigning to the SerialDisposable disposes whatever it held before.
			_subscription.Disposable = StartAttach();
		}

		public void DisposeCurrentRestartAttach()
		{
			// Disposing first keeps the old and new subscriptions from being live at the same time
			// during StartAttach.
			_subscription.Disposable = null;
			_subscription.Disposable = StartAttach();
		}

		protected sealed override void OnDetaching()
		{
			base.OnDetaching();
			_subscription.Disposable = null;
		}
	}
}
