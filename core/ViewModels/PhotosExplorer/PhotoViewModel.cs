/*
 * Wraps one Photo entity and its image URL for a tile. Name and CreatedAt read through to the
 * entity on each access. IsReadOnly is the only value that changes and raises a change
 * notification.
 */
using MvvmCross.ViewModels;
using LannoDor.Client.Entities;
using LannoDor.Core.Interfaces;

namespace LannoDor.Core.ViewModels.PhotosExplorer
{
    /// <summary>
    /// A photo tile; its image loads from ImageUrl through the download cache.
    /// </summary>
    public class PhotoViewModel : MvxNotifyPropertyChanged, IPhotoViewModel
    {
        private bool _isReadOnly;

        public PhotoViewModel(Photo photo, string imageUrl)
        {
            Photo = photo;
            ImageUrl = imageUrl;
        }

        public Photo Photo { get; }

        public string ImageUrl { get; }

        public string Name => Photo.Name;

        public DateTimeOffset CreatedAt => Photo.CreatedAt;

        public bool IsReadOnly
        {
            get => _isReadOnly;
            set => SetProperty(ref _isReadOnly, value);
        }
    }
}
