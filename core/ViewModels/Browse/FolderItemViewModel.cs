/*
 * Wraps a folder as a browser item: the id, project and name come from the folder, and the item
 * type is always Folder.
 */
using LannoDor.Client.Entities;

namespace LannoDor.Core.ViewModels.Browse
{
    public class FolderItemViewModel : SelectableDownloadableItemViewModel
    {
        public FolderItemViewModel(Folder folder) => Folder = folder;

        public Folder Folder { get; }

        public override Guid Id => Folder.Id;

        public override Guid ProjectId => Folder.ProjectId;

        public override string Name => Folder.Name;

        public override ItemType ItemType => ItemType.Folder;
    }
}
