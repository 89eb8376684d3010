/*
 * Animates a TextBlock with dots through a DispatcherTimer owned by each behavior instance;
 * IsActive changes start or stop the timer, and each tick advances a frame index that wraps over
 * three frames.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Microsoft.Xaml.Behaviors;

namespace LannoDor.Behaviors
{
    /// <summary>
    /// Cycles a TextBlock's text through ".", "..", "..." every 600 ms while IsActive is true.
    /// </summary>
    public class ThinkingDotsBehavior : Behavior<TextBlock>
    {
        /// <summary>
        /// The index wraps with modulo, so "..." is followed by "." again.
        /// </summary>
        private static readonly string[] DotFrames = [".", "..", "..."];

        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.Register(
                nameof(IsActive),
                typeof(bool),
                typeof(ThinkingDotsBehavior),
                new PropertyMetadata(false, OnIsActiveChanged));

        public bool IsActive
        {
            get => (bool)GetValue(IsActiveProperty);
            set => SetValue(IsActiveProperty, value);
        }

        private readonly DispatcherTimer _timer;
        private int _frameIndex;

        public ThinkingDotsBehavior()
        {
            // The Tick handler is attached once here and detached only in OnDetaching.
            _timer = new DispatcherTimer(DispatcherPriority.Render)
            {
                Interval = TimeSpan.FromMilliseconds(600)
            };
            _timer.Tick += OnTick;
        }

        private static void OnIsActiveChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var behavior = (ThinkingDotsBehavior)d;
            if ((bool)e.NewValue)
                behavior.Start();
            else
                behavior.Stop();
        }

        private void Start()
        {
            // Every start restarts from a single dot; if the behavior is not yet attached, the
            // text is left alone but the timer still runs.
            _frameIndex = 0;
            if (AssociatedObject is not null)
                AssociatedObject.Text = DotFrames[_frameIndex];
            _timer.Start();
        }

        private void Stop()
        {
            // The text of the last frame shown stays on the TextBlock.
            _timer.Stop();
        }

        private void OnTick(object? sender, EventArgs e)
        {
            // Ticks with no associated object leave the frame index unchanged.
            if (AssociatedObject is not null)
            {
                _frameIndex = (_frameIndex + 1) % DotFrames.Length;
                AssociatedObject.Text = DotFrames[_frameIndex];
            }
        }

        protected override void OnDetaching()
        {
            _timer.Stop();
            _timer.Tick -= OnTick;
            base.OnDetaching();
        }
    }
}
