/*
 * Shows and edits one row's notes. They are read from the detail view model in Prepare and written
 * back through SetNotes on save.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using LannoDor.Core.Models;

namespace LannoDor.Core.ViewModels.DailyReports.Popovers
{
    /// <summary>
    /// The notes of a row of the open report; saving them saves the report.
    /// </summary>
    public class NotesViewModel : BaseViewModel, IMvxViewModel<(DailyReportDetailViewModel Report, NotesCommandParams Item)>
    {
        private DailyReportDetailViewModel _report;
        private NotesCommandParams _item;
        private string _notes;

        public NotesViewModel(IMvxNavigationService navigation)
        {
            SaveCommand = new MvxAsyncCommand(async () =>
            {
                await navigation.Close(this);
                await _report.SetNotes(_item, Notes);
            }, () => CanEdit);
        }

        public string Notes
        {
            get => _notes;
            set => SetProperty(ref _notes, value);
        }

        /// <summary>
        /// Reads the report passed in Prepare, so it only works after Prepare.
        /// </summary>
        public bool CanEdit => _report.CanEdit;

        public MvxAsyncCommand SaveCommand { get; }

        public void Prepare((DailyReportDetailViewModel Report, NotesCommandParams Item) parameter)
        {
            (_report, _item) = parameter;
            Notes = _report.GetNotes(_item);
        }
    }
}
