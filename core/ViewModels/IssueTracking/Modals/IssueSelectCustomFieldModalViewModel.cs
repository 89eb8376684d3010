/*
 * Edits one custom field: Prepare takes the field the detail is currently editing and offers that
 * field's options as strings.
 */
using LannoDor.Client.Entities.IssueTracking;
using MvvmCross.Navigation;

namespace LannoDor.Core.ViewModels.IssueTracking.Modals
{
    /// <summary>
    /// The value of the custom field the detail opened this modal for.
    /// </summary>
    public class IssueSelectCustomFieldModalViewModel : IssueSelectModalViewModel<string>
    {
        public IssueSelectCustomFieldModalViewModel(IMvxNavigationService navigationService) : base(navigationService)
        {
        }

        public IssueCustomField Field { get; private set; }

        public override void Prepare(IssueDetailViewModel detail)
        {
            base.Prepare(detail);
            Field = detail.EditedCustomField;
            Options = Field.Options;
        }

        protected override void Apply(Issue issue, string option)
        {
            // A null choice removes the field's entry from the issue, so a cleared field leaves no
            // key behind; any other choice sets or replaces the value under the field's id.
            if (option == null)
                issue.CustomFields.Remove(Field.Id);
            else
                issue.CustomFields[Field.Id] = option;
        }
    }
}
