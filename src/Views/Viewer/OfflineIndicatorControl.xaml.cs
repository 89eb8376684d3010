namespace LannoDor.Views.Viewer
{
    public partial class OfflineIndicatorControl
    {
        /// <summary>
        /// This partial declares no base type or view model here.
        /// </summary>
        public OfflineIndicatorControl()
        {
            // Load up the XAML for the offline indicator
            InitializeComponent();
        }
    }
}
