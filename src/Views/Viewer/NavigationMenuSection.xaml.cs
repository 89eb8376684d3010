namespace LannoDor.Views.Viewer
{
    public partial class NavigationMenuSection
    {
        /// <summary>
        /// This partial declares no base type or view model here.
        /// </summary>
        public NavigationMenuSection()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The search box, which the viewer's Ctrl+F focuses.
        /// </summary>
        public System.Windows.Controls.Control SearchBox => SearchTextBox;
    }
}
