/*
 * Hosts a FrameworkElement of type T that is built and rendered on its own STA thread with its own
 * dispatcher, so its work does not block the UI thread. Initialize starts that thread and blocks
 * until WorkerSetup has created the element, recorded its size and signalled. It then sizes this
 * control to match and attaches a HostVisual as its single visual child. Calls made through
 * ExecuteOnDispatcher or ExecuteOnDispatcherAsync before the worker exists are queued and replayed
 * on the worker thread. Cleanup clears the root and shuts that dispatcher down.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using LannoDor.Core.Extensions;

namespace LannoDor.Controls
{
    /// <summary>
    /// Lets XAML content be assigned straight to Child, which must be a Visual.
    /// </summary>
    [ContentProperty("Child")]
    public class HostedView<T> : FrameworkElement
        where T : FrameworkElement
    {
        /// <summary>
        /// Created on the worker thread by WorkerSetup; while it is null, callers treat the hosted
        /// element as not ready yet.
        /// </summary>
        private VisualTargetPresentationSource<T> _presentationSource;
        /// <summary>
        /// Actions waiting for the hosted element; WorkerSetup runs them on the worker thread and
        /// then empties the list.
        /// </summary>
        private IList<Action<T>> _queue = new List<Action<T>>();

        /// <summary>
        /// Static, so this one event is the handshake between Initialize and WorkerSetup for every
        /// HostedView instance.
        /// </summary>
        private static readonly AutoResetEvent SEvent =
            new AutoResetEvent(false);

        /// <summary>
        /// Written by the worker thread before it signals, and read by Initialize only after the
        /// wait returns.
        /// </summary>
        private Size _elementSize;
        private Visual _child;

        public void Initialize()
        {
            // The HostVisual stays with the UI thread and is the link to the VisualTarget the
            // worker thread builds.
            var hostVisual = new HostVisual();

            var thread = new Thread(WorkerSetup);
            // WPF elements need an STA thread, and the worker keeps its own dispatcher loop
            // running for the element's whole lifetime.
            thread.SetApartmentState(ApartmentState.STA);
            // A background thread does not keep the process alive if Cleanup is never called.
            thread.IsBackground = true;
            thread.Start(hostVisual);

            //wait until thread has finished
            SEvent.WaitOne();

            // Copies the size the worker measured so the layout reserves room for the hosted
            // element.
            Height = _elementSize.Height;
            Width = _elementSize.Width;
            Child = hostVisual;
        }

        public void Cleanup()
        {
            // Once the queue is dropped, actions can no longer be queued for later.
            _queue = null;

            // Get the dispatcher to clear the visual on its own thread
            _presentationSource.Dispatcher.Invoke(new Action(() => { _presentationSource.RootVisual = null; }));

            // Ask the worker thread to stop
            _presentationSource.Dispatcher.InvokeShutdown();
            // Runs after InvokeShutdown, which makes Dispatcher.Run return on the worker so the
            // thread can exit.
            _presentationSource = null;

            // Remove the element from the host visual on UI thread
            Child.Dispatcher.Invoke(new Action(() => { Child = null; }));
        }

        /// <summary>
        /// Runs on the worker thread with the HostVisual passed to Thread.Start. It creates T
        /// through its parameterless constructor and measures it with unlimited space, so it takes
        /// its natural content size. It binds the element to the HostVisual, drains the queue,
        /// releases Initialize and then pumps messages until shut down.
        /// </summary>
        protected virtual void WorkerSetup(object host)
        {
            var hostVisual = (HostVisual)host;

            var element = Activator.CreateInstance<T>();

            element.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
            element.Arrange(new Rect(element.DesiredSize));

            _presentationSource = new VisualTargetPresentationSource<T>(hostVisual)
                                  {
                                      RootVisual = element
                                  };

            // Must be set before SEvent.Set, because Initialize reads it as soon as it wakes.
            _elementSize = new Size(element.ActualWidth, element.ActualHeight);

            // Queued actions run before Initialize is released, so they see the element before it
            // is shown.
            foreach (var action in _queue)
            {
                action(element);
            }

            _queue.Clear();

            SEvent.Set();

            // Blocks this thread in the message loop that every later InvokeAsync call relies on.
            Dispatcher.Run();
        }

        /// <summary>
        /// Before Initialize the action is queued and the returned task completes at once, without
        /// waiting for the action. After that, the action runs on the worker dispatcher and the
        /// returned task ends when it does, with the result passed through Safe.
        /// </summary>
        public async Task ExecuteOnDispatcherAsync(Action<T> action)
        {
            // wait till initialize has been called
            if (_presentationSource == null)
            {
                _queue.Add(action);
                return;
            }

            // The root visual is read inside the lambda, so the action gets whatever root is
            // current when the dispatcher runs it.
            await _presentationSource.Dispatcher
                .InvokeAsync(() => action(_presentationSource.RootVisual)).Task.Safe();
        }

        /// <summary>
        /// Same routing as ExecuteOnDispatcherAsync, but the dispatcher task is passed to
        /// FireAndForget and not awaited, so the caller returns straight away.
        /// </summary>
        public void ExecuteOnDispatcher(Action<T> action)
        {
            if (_presentationSource == null)
            {
                _queue.Add(action);
                return;
            }

            _presentationSource.Dispatcher
                .InvokeAsync(() => action(_presentationSource.RootVisual)).Task.FireAndForget();
        }

        public Visual Child
        {
            get { return _child; }
            // Registers and unregisters the visual parent link, so GetVisualChild and
            // VisualChildrenCount always describe at most this one child.
            set
            {
                if (_child != null)
                {
                    RemoveVisualChild(_child);
                }

                _child = value;

                if (_child != null)
                {
                    AddVisualChild(_child);
                }
            }
        }

        protected override Visual GetVisualChild(int index)
        {
            if (_child != null && index == 0)
            {
                return _child;
            }

            // Any index other than 0, or index 0 when there is no child, is out of range.
            throw new ArgumentOutOfRangeException("index");
        }

        protected override int VisualChildrenCount
        {
            get { return _child == null ? 0 : 1; }
        }
    }

    /// <summary>
    /// Gives a strongly typed RootVisual; the getter throws InvalidCastException if the root is not
    /// a T.
    /// </summary>
    public class VisualTargetPresentationSource<T> : VisualTargetPresentationSource
        where T : Visual
    {
        public VisualTargetPresentationSource(HostVisual hostVisual) : base(hostVisual)
        {
        }

        public new T RootVisual
        {
            get
            {
                return (T)base.RootVisual;
            }
            set
            {
                base.RootVisual = value;
            }
        }
    }

    /// <summary>
    /// A PresentationSource built on a VisualTarget, so a visual tree owned by another thread can
    /// render into a HostVisual.
    /// </summary>
    public class VisualTargetPresentationSource : PresentationSource
    {
        private readonly VisualTarget _visualTarget;

        /// <summary>
        /// Kept apart from the root so it can be applied again whenever the root is replaced.
        /// </summary>
        private object _dataContext;

        public VisualTargetPresentationSource(HostVisual hostVisual)
        {
            _visualTarget = new VisualTarget(hostVisual);
        }

        public override Visual RootVisual
        {
            get
            {
                return _visualTarget.RootVisual;
            }
            set
            {
                // The previous root is needed for RootChanged.
                var oldRoot = _visualTarget.RootVisual;
                _visualTarget.RootVisual = value;

                var element = value as FrameworkElement;
                if (element != null)
                {
                    // Copies the stored DataContext onto each new root, so bindings survive a root
                    // swap.
                    element.DataContext = _dataContext;
                }

                // Notify the PresentationSource that the root visual has changed.
                RootChanged(oldRoot, value);

                // Kick off a re-measure and re-arrange now that we have a new Visual
                var uie = value as UIElement;
                // No window lays out this tree, so the new root is measured at unlimited size and
                // arranged at its desired size here.
                if (uie != null)
                {
                    uie.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
                    uie.Arrange(new Rect(uie.DesiredSize));
                }
            }
        }

        public object DataContext
        {
            get { return _dataContext; }
            set
            {
                _dataContext = value;
                // Pushes the new value into the current root when it is a FrameworkElement;
                // otherwise it is only stored.
                var element = _visualTarget.RootVisual as FrameworkElement;
                if (element != null)
                {
                    element.DataContext = _dataContext;
                }
            }
        }

        public override bool IsDisposed
        {
            // Always reports not disposed; nothing here tracks disposal.
            get { return false; }
        }

        protected override CompositionTarget GetCompositionTargetCore()
        {
            // Rendering goes through the VisualTarget into the HostVisual.
            return _visualTarget;
        }
    }
}
