/*
 * Read-only details of a document. The names of its project and folder are looked up once in the
 * local repository, in Prepare.
 */
using MvvmCross.ViewModels;
using LannoDor.Client.Entities;
using LannoDor.Database.Repositories;

namespace LannoDor.Core.ViewModels.Viewer
{
    /// <summary>
    /// The viewed document's name, type, size, project and folder.
    /// </summary>
    public class DocumentInfoViewModel : BaseViewModel, IMvxViewModel<Document>
    {
        private readonly EntityRepository _repository;

        public DocumentInfoViewModel(EntityRepository repository)
        {
            _repository = repository;
        }

        public Document Document { get; private set; }

        public string ProjectName { get; private set; }

        /// <summary>
        /// Null at the project's top level.
        /// </summary>
        public string FolderName { get; private set; }

        /// <summary>
        /// Width and height are rounded to whole numbers, so 1190.6 by 842 shows as "1191 × 842".
        /// </summary>
        public string Size => $"{Document.Width:0} × {Document.Height:0}";

        public void Prepare(Document parameter)
        {
            Document = parameter;
            // A project or folder missing from the local repository gives a null name, not an
            // error.
            ProjectName = _repository.Get<Project>(parameter.ProjectId)?.Name;
            FolderName = parameter.FolderId is { } folderId ? _repository.Get<Folder>(folderId)?.Name : null;
        }
    }
}
