/*
 * Presents one section of the open report and edits the report held by the owning detail view
 * model directly. Row commands hand the section and the row id back to the owner, which performs
 * the edit or delete. The comment and the none flag are written straight into the report object.
 * Rows are wrapped by CreateItemViewModel: deliveries and visitors get their own types, and any
 * other item gets ReportItemViewModel closed over its runtime type. Read-only state comes from the
 * owner's CanEdit each time it is checked.
 */
using LannoDor.Client.Entities.DailyReport;
using LannoDor.Core.Extensions;
using LannoDor.Core.Interfaces;
using LannoDor.Core.Models;
using LannoDor.Core.ViewModels.DailyReports.Sections;
using MvvmCross.Commands;
using MvvmCross.ViewModels;

namespace LannoDor.Core.ViewModels.DailyReports.Groups
{
    /// <summary>
    /// An item section of the open report: its rows, its comment and its "none" mark, edited in
    /// the report until it is saved; adding, editing and deleting rows save at once.
    /// </summary>
    public class SectionViewModel : MvxNotifyPropertyChanged
    {
        private readonly DailyReportDetailViewModel _owner;

        public SectionViewModel(DailyReportDetailViewModel owner, DailyReportSection section, string title)
        {
            _owner = owner;
            Section = section;
            Title = title;
            // The list is built once from the report's items for this section, so it doesn't
            // follow later changes to those items; each row gets the report's date.
            Items = owner.Report.Items(section).Cast<ReportItem>().Select(i => CreateItemViewModel(i, owner.Report.Date)).ToList();
            // A null id asks the owner for a new row. Adding is blocked while the section is
            // marked none.
            AddCommand = new MvxAsyncCommand(() => owner.EditItem(section, null), () => !IsReadOnly && !IsNone);
            ItemSelectedCommand = new MvxAsyncCommand<IBaseReportItem>(item => owner.EditItem(section, item.Id), item => item != null && !IsReadOnly);
            DeleteItemCommand = new MvxAsyncCommand<IBaseReportItem>(item => owner.DeleteItem(section, item.Id), item => item != null && !IsReadOnly);
            ShowNotesCommand = new MvxAsyncCommand<NotesCommandParams>(owner.ShowNotes, p => p != null);
            ToggleNoneCommand = new MvxCommand(() =>
            {
                // XOR flips only this section's bit in the flags value, so toggling twice restores
                // it. AddCommand depends on IsNone, so it is told to check again.
                owner.Report.NoneSections ^= section;
                RaisePropertyChanged(nameof(IsNone));
                AddCommand.RaiseCanExecuteChanged();
            }, () => !IsReadOnly);
        }

        public DailyReportSection Section { get; }

        public string Title { get; }

        public List<IBaseReportItem> Items { get; }

        public bool IsReadOnly => !_owner.CanEdit;

        public bool IsNone => _owner.Report.NoneSections.HasFlag(Section);

        public string Comment
        {
            // Returns null when the report has no comment for this section.
            get => _owner.Report.Comments.GetValueOrDefault(Section);
            set
            {
                _owner.Report.Comments[Section] = value;
                RaisePropertyChanged();
            }
        }

        public MvxAsyncCommand AddCommand { get; }

        public MvxAsyncCommand<IBaseReportItem> ItemSelectedCommand { get; }

        public MvxAsyncCommand<IBaseReportItem> DeleteItemCommand { get; }

        public MvxAsyncCommand<NotesCommandParams> ShowNotesCommand { get; }

        public MvxCommand ToggleNoneCommand { get; }

        /// <summary>
        /// The view model of an item: deliveries and visitors have their own.
        /// </summary>
        public static IBaseReportItem CreateItemViewModel(ReportItem item, DateTime reportDate) => item switch
        {
            DeliveryItem delivery => new DeliveryItemViewModel(delivery, reportDate),
            VisitorItem visitor => new VisitorItemViewModel(visitor, reportDate),
            _ => (IBaseReportItem)Activator.CreateInstance(typeof(ReportItemViewModel<>).MakeGenericType(item.GetType()), item, reportDate)
        };
    }
}
