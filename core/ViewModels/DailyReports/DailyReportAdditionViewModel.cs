/*
 * Edits one row of a daily report on a clone of it. Prepare clones the report, finds the row by id
 * or appends a new row of the section's type, wraps it for the form, and builds suggestion lists
 * for the section's text fields. Save sends the whole clone to the report service and closes with
 * what it returns. A refused save shows its message and keeps the page open, and cancel closes
 * with null, so the caller's report is left as it was.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using LannoDor.Client.Entities.DailyReport;
using LannoDor.Core.Extensions;
using LannoDor.Core.Interfaces;
using LannoDor.Core.Services;
using LannoDor.Core.ViewModels.DailyReports.Groups;

namespace LannoDor.Core.ViewModels.DailyReports
{
    /// <summary>
    /// Adds a row to a section of a report, or edits one; the result is the saved report, null
    /// when nothing was saved.
    /// </summary>
    public class DailyReportAdditionViewModel : BaseViewModel, IMvxViewModel<(DailyReport Report, DailyReportSection Section, Guid? ItemId), DailyReport>
    {
        private readonly IDailyReportService _service;
        private readonly IMvxNavigationService _navigation;
        private DailyReport _report;
        private string _error;

        public DailyReportAdditionViewModel(IDailyReportService service, IMvxNavigationService navigation)
        {
            _service = service;
            _navigation = navigation;
            SaveCommand = new MvxAsyncCommand(Save);
            CancelCommand = new MvxAsyncCommand(() => _navigation.Close(this, null));
        }

        public DailyReportSection Section { get; private set; }

        public string Title { get; private set; }

        /// <summary>
        /// The row edited: the data context of the section's addition form.
        /// </summary>
        public IBaseReportItem Item { get; private set; }

        public bool IsNew { get; private set; }

        /// <summary>
        /// The values of the section's other rows, offered while typing the same field: Company and
        /// Trade (workforce), Name (equipment), Supplier (deliveries); null for other sections.
        /// </summary>
        public SuggestionsViewModel CompanySuggestions { get; private set; }

        public SuggestionsViewModel TradeSuggestions { get; private set; }

        public SuggestionsViewModel NameSuggestions { get; private set; }

        public SuggestionsViewModel SupplierSuggestions { get; private set; }

        public string Error
        {
            get => _error;
            private set => SetProperty(ref _error, value);
        }

        public MvxAsyncCommand SaveCommand { get; }

        public MvxAsyncCommand CancelCommand { get; }

        public TaskCompletionSource<object> CloseCompletionSource { get; set; }

        public void Prepare((DailyReport Report, DailyReportSection Section, Guid? ItemId) parameter)
        {
            // Works on a clone, so edits and an appended row reach the caller's report only
            // through the saved report returned on close.
            _report = parameter.Report.Clone();
            Section = parameter.Section;
            // The key is built from the section name: section Workforce reads
            // "daily_report_section_workforce".
            Title = Localize("daily_report_section_" + Section.ToString().ToLowerInvariant());
            var items = _report.Items(Section);
            // A null id, or one not found in the section, gives a new row.
            var item = items.Cast<ReportItem>().FirstOrDefault(i => i.Id == parameter.ItemId);
            IsNew = item == null;
            if (IsNew)
            {
                item = Section.CreateItem();
                // The new row joins the clone's section list, so Save sends it with the report.
                items.Add(item);
            }

            Item = SectionViewModel.CreateItemViewModel(item, _report.Date);
            switch (item)
            {
                case WorkforceItem workforce:
                    CompanySuggestions = Suggestions(workforce, i => i.Company, (i, value) => i.Company = value);
                    TradeSuggestions = Suggestions(workforce, i => i.Trade, (i, value) => i.Trade = value);
                    break;
                case EquipmentItem equipment:
                    NameSuggestions = Suggestions(equipment, i => i.Name, (i, value) => i.Name = value);
                    break;
                case DeliveryItem delivery:
                    SupplierSuggestions = Suggestions(delivery, i => i.Supplier, (i, value) => i.Supplier = value);
                    break;
            }
        }

        /// <summary>
        /// The field's distinct values among the section's other rows; the chosen one (null when
        /// cleared) is written to the row edited.
        /// </summary>
        private SuggestionsViewModel Suggestions<TItem>(TItem item, Func<TItem, string> field, Action<TItem, string> setField) where TItem : ReportItem
        {
            // Other rows' non-blank values, one per text ignoring case: rows with "Steel", "steel"
            // and "" give one suggestion, "Steel", the first met.
            var earlier = _report.Items(Section).OfType<TItem>().Where(i => i != item)
                .Select(i => new NewItemFromSuggestionViewModel { Id = i.Id, Text = field(i) })
                .Where(s => !string.IsNullOrWhiteSpace(s.Text))
                .DistinctBy(s => s.Text, StringComparer.CurrentCultureIgnoreCase);
            // An empty field has no current choice.
            var current = string.IsNullOrEmpty(field(item)) ? null : new NewItemFromSuggestionViewModel { Id = item.Id, Text = field(item) };
            return new SuggestionsViewModel(earlier, current, chosen => setField(item, chosen?.Text));
        }

        private async Task Save()
        {
            DailyReport saved;
            try
            {
                Error = null;
                saved = await _service.Save(_report);
            }
            catch (InvalidOperationException e)
            {
                // The exception's message is used as a text key for the shown error.
                Error = Localize(e.Message);
                return;
            }

            // The caller gets the saved report, which it takes as its new report.
            await _navigation.Close(this, saved);
        }
    }
}
