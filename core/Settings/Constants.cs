namespace LannoDor.Settings
{
    public static class Constants
    {
        public static class DocumentViewer
        {
            /// <summary>
            /// Quiet time after the last wheel tick before the tiles are laid out again.
            /// </summary>
            public static readonly TimeSpan UiEventsTrottleTimeSpan = TimeSpan.FromMilliseconds(300);

            /// <summary>
            /// A press at least this long counts as a right-click.
            /// </summary>
            public static readonly TimeSpan LongPressDuration = TimeSpan.FromMilliseconds(800);

            public static readonly TimeSpan MatrixAnimationDuration = TimeSpan.FromMilliseconds(250);
        }
    }
}
