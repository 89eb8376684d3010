using MvvmCross.ViewModels;
using LannoDor.Core.ViewModels.Browse;

namespace LannoDor.Core.ViewModels.Viewer
{
    /// <summary>
    /// One of the two compared sheets: the first page of a document or of a revision.
    /// </summary>
    public class ComparedSheetViewModel : MvxNotifyPropertyChanged
    {
        private string _color;

        public ComparedSheetViewModel(string name, Guid documentId, Guid projectId, string color)
        {
            Name = name;
            DocumentId = documentId;
            ProjectId = projectId;
            _color = color;
        }

        public string Name { get; }

        public Guid DocumentId { get; }

        public Guid ProjectId { get; }

        public TileCollection Tiles { get; set; }

        public bool HasTiles => Tiles != null;

        public string BackgroundImage { get; set; }

        public double ImageWidth { get; set; }

        public double ImageHeight { get; set; }

        /// <summary>
        /// "#RRGGBB".
        /// </summary>
        public string Color
        {
            get => _color;
            set => SetProperty(ref _color, value);
        }
    }
}
