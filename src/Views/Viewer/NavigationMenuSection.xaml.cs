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
    }
}
