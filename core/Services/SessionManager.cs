using System;

namespace LannoDor.Core.Services
{
    public class SessionManager : ISessionManager
    {
        private long _lastInputTicks = Environment.TickCount64;

        public SessionManager(bool isAnotherInstanceRunning)
        {
            IsAnotherInstanceRunning = isAnotherInstanceRunning;
        }

        public bool IsAnotherInstanceRunning { get; }

        /// <summary>
        /// The app is the foreground application.
        /// </summary>
        public bool IsActivated { get; set; }

        public bool IsMinimized { get; set; }

        public TimeSpan TimeSinceLastInput => TimeSpan.FromMilliseconds(Environment.TickCount64 - _lastInputTicks);

        /// <summary>
        /// Called on every mouse move and key press, so it only stores the time.
        /// </summary>
        public void SetHasInput()
        {
            _lastInputTicks = Environment.TickCount64;
        }
    }
}
