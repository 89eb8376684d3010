/*
 * Edits the issue types and categories of one project. Initialize fills Types and Categories from
 * the project's lookups. Each add, rename or delete writes to IssueService first and only then
 * changes the observable collection, so a failed write leaves the list as it was. Renaming spans
 * two calls: BeginRename, from a category's menu, puts the category in _renamed and its name in
 * the input, and the next SaveCategory stores it under the same id instead of adding a new one.
 */
using System.Collections.ObjectModel;
using LannoDor.Client.Entities.IssueTracking;
using LannoDor.Core.Services;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using LannoDor.Core.Extensions;

namespace LannoDor.Core.ViewModels.IssueTracking.Modals
{
    /// <summary>
    /// The project's issue types and categories: add or delete a type; add, rename (through a
    /// category's menu) or delete a category.
    /// </summary>
    public class EditIssueListModalViewModel : BaseViewModel, IMvxViewModel<Guid>
    {
        private readonly IssueService _issueService;
        private Guid _projectId;
        private string _typeName;
        private string _typeAcronym;
        private string _categoryName;
        /// <summary>
        /// The category being renamed; null while the category input adds a new one.
        /// </summary>
        private IssueCategory _renamed;

        public EditIssueListModalViewModel(IssueService issueService, IMvxNavigationService navigationService)
        {
            _issueService = issueService;
            AddTypeCommand = new MvxAsyncCommand(AddType);
            DeleteTypeCommand = new MvxAsyncCommand<IssueType>(async type =>
            {
                await _issueService.DeleteListItem<IssueType>(IssueService.TypesCollection, type.Id);
                Types.Remove(type);
            });
            SaveCategoryCommand = new MvxAsyncCommand(SaveCategory);
            // The category menu is a popover anchored on the tapped view and gets this view model,
            // so its commands can call BeginRename and DeleteCategory.
            ShowCategoryMenuCommand = new MvxAsyncCommand<object>(view =>
                navigationService.ShowPopover<IssuesCategoryContextMenuViewModel, EditIssueListModalViewModel>(this, view, this));
            CloseCommand = new MvxAsyncCommand(() => navigationService.Close(this));
        }

        public ObservableCollection<IssueType> Types { get; } = new();

        public ObservableCollection<IssueCategory> Categories { get; } = new();

        public string TypeName
        {
            get => _typeName;
            set => SetProperty(ref _typeName, value);
        }

        /// <summary>
        /// The type's badge letters; the name's initials when left empty.
        /// </summary>
        public string TypeAcronym
        {
            get => _typeAcronym;
            set => SetProperty(ref _typeAcronym, value);
        }

        public string CategoryName
        {
            get => _categoryName;
            set => SetProperty(ref _categoryName, value);
        }

        public MvxAsyncCommand AddTypeCommand { get; }
        public MvxAsyncCommand<IssueType> DeleteTypeCommand { get; }
        public MvxAsyncCommand SaveCategoryCommand { get; }
        public MvxAsyncCommand<object> ShowCategoryMenuCommand { get; }
        public MvxAsyncCommand CloseCommand { get; }

        public void Prepare(Guid projectId) => _projectId = projectId;

        public override async Task Initialize()
        {
            var lookups = await _issueService.GetLookups(_projectId);
            lookups.Types.ForEach(Types.Add);
            lookups.Categories.ForEach(Categories.Add);
        }

        /// <summary>
        /// The next save renames category instead of adding one.
        /// </summary>
        public void BeginRename(IssueCategory category)
        {
            _renamed = category;
            CategoryName = category.Name;
        }

        public async Task DeleteCategory(IssueCategory category)
        {
            await _issueService.DeleteListItem<IssueCategory>(IssueService.CategoriesCollection, category.Id);
            Categories.Remove(category);
        }

        private async Task AddType()
        {
            if (string.IsNullOrWhiteSpace(TypeName))
                return;
            var name = TypeName.Trim();
            // Without an acronym, the first letter of each of the first three words is
            // upper-cased; e.g. "water leak in roof" gives "WLI", and a one-word name gives one
            // letter.
            var acronym = string.IsNullOrWhiteSpace(TypeAcronym)
                ? string.Concat(name.Split(' ', StringSplitOptions.RemoveEmptyEntries).Take(3).Select(w => char.ToUpperInvariant(w[0])))
                : TypeAcronym.Trim();
            var type = new IssueType { Id = Guid.NewGuid(), ProjectId = _projectId, Name = name, Acronym = acronym };
            await _issueService.SaveListItem(IssueService.TypesCollection, type.Id, type);
            Types.Add(type);
            // Both inputs are cleared only after a successful save.
            TypeName = TypeAcronym = null;
        }

        private async Task SaveCategory()
        {
            if (string.IsNullOrWhiteSpace(CategoryName))
                return;
            // A rename reuses the category instance, so its id stays the same and SaveListItem
            // overwrites the stored item.
            var category = _renamed ?? new IssueCategory { Id = Guid.NewGuid(), ProjectId = _projectId };
            category.Name = CategoryName.Trim();
            await _issueService.SaveListItem(IssueService.CategoriesCollection, category.Id, category);
            // For a rename, the same instance is assigned back into its slot, so the collection
            // raises a replace and the row shows the new name; if the category is no longer in the
            // list, nothing is put back.
            if (_renamed == null)
                Categories.Add(category);
            else if (Categories.IndexOf(category) is var index and >= 0)
                Categories[index] = category;
            // Clearing _renamed makes the next save add a category again.
            _renamed = null;
            CategoryName = null;
        }
    }
}
