/*
 * Edits the group given through Prepare by passing AnnotationService.UpdateGroup an action that
 * changes one field: colour, count type or display unit. Only choosing a colour closes the
 * popover. Count type and unit changes leave it open.
 */
using LannoDor.Client.Entities.Annotations;
using LannoDor.Core.Services;
using LannoDor.Core.ViewModels.Annotations;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace LannoDor.Core.ViewModels.Viewer.Popovers
{
    /// <summary>
    /// The colour (and for counts the symbol) of a measure or count group.
    /// </summary>
    public abstract class SelectGroupColorViewModel : BaseViewModel, IMvxViewModel<MeasureGroupViewModel>
    {
        protected SelectGroupColorViewModel(AnnotationService service, IMvxNavigationService navigationService)
        {
            SelectColorCommand = new MvxAsyncCommand<Color>(async color =>
            {
                // The group stores its colour as a hex string, so the picked Color is converted
                // with ToHex first.
                await service.UpdateGroup(Group, g => g.Color = color.ToHex());
                await navigationService.Close(this);
            });
            // There is no navigation here, so several settings can be changed in one visit.
            SelectCountTypeCommand = new MvxAsyncCommand<CountType>(type => service.UpdateGroup(Group, g => g.CountType = type));
            SelectDisplayUnitTypeCommand = new MvxAsyncCommand<DisplayUnitType>(unit => service.UpdateGroup(Group, g => g.DisplayUnitType = unit));
        }

        public MeasureGroupViewModel Group { get; private set; }

        public IEnumerable<Color> Colors => Color.Palette.Select(p => p.Color);

        public MvxAsyncCommand<Color> SelectColorCommand { get; }

        public MvxAsyncCommand<CountType> SelectCountTypeCommand { get; }

        public MvxAsyncCommand<DisplayUnitType> SelectDisplayUnitTypeCommand { get; }

        public void Prepare(MeasureGroupViewModel parameter) => Group = parameter;
    }
}
