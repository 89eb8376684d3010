using System.Windows;
using Microsoft.Xaml.Behaviors;
using MvvmCross.Platforms.Wpf.Presenters.Attributes;
using MvvmCross.Platforms.Wpf.Views;
using LannoDor.Behaviors;
using LannoDor.Core.ViewModels.Browse;

namespace LannoDor.Views.Browse
{
    /// <summary>
    /// A project's folders, documents and favourites. Its Slider "ThumbnailSize" sizes the
    /// thumbnails (ThumbnailSizeBehavior).
    /// </summary>
    [MvxContentPresentation]
    public partial class FolderView : MvxWpfView<FolderViewModel>
    {
        public FolderView()
        {
            InitializeComponent();
        }

        // The thumbnail behaviors look for this view above their panel as they attach, so they are
        // attached once the items panel stands in the tree.
        private void FolderPanel_Loaded(object sender, RoutedEventArgs e) => Attach(sender, new FolderThumbnailSizeBehavior());

        private void DocumentPanel_Loaded(object sender, RoutedEventArgs e) => Attach(sender, new DocumentThumbnailSizeBehavior());

        private static void Attach(object panel, Behavior behavior)
        {
            var behaviors = Interaction.GetBehaviors((DependencyObject)panel);
            if (behaviors.Count == 0)
                behaviors.Add(behavior);
        }
    }
}
