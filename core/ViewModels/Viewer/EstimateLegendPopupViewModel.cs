/*
 * Builds the legend shown in a takeoff markup's popup from the markups loaded in
 * AnnotationService. Prepare keeps the tapped markup through the base class, then gathers all
 * smart-path markups of the same takeoff snapshot into legend rows.
 */
using LannoDor.Client.Entities.Annotations;
using LannoDor.Core.Services;
using LannoDor.Core.ViewModels.Editor;
using MvvmCross.Navigation;

namespace LannoDor.Core.ViewModels.Viewer
{
    /// <summary>
    /// The legend of a takeoff layer: each takeoff template on the page with its colour and how
    /// many items it has.
    /// </summary>
    public class EstimateLegendPopupViewModel : EstimatePopupViewModel
    {
        private readonly AnnotationService _service;

        public EstimateLegendPopupViewModel(AnnotationService service, IMvxNavigationService navigationService) : base(navigationService)
        {
            _service = service;
        }

        public IReadOnlyList<EstimateLegendItem> Items { get; private set; } = Array.Empty<EstimateLegendItem>();

        public override void Prepare(SmartPathAnnotationViewModel parameter)
        {
            base.Prepare(parameter);
            // Markups are grouped by template name, colour, symbol and drawing tool together, so
            // one name with two colours gives two rows, and rows are sorted by name. Markups
            // without geometry are left out.
            Items = _service.Annotations.OfType<SmartPathAnnotationViewModel>()
                .Where(a => a.SmartPathGeometry != null && a.TakeoffSnapshotId == parameter.TakeoffSnapshotId)
                .GroupBy(a => (a.SmartPathGeometry.TakeoffTemplateName, a.SmartPathGeometry.LineColor, a.SmartPathGeometry.SymbolTypeUnicode, a.SmartPathGeometry.DrawingToolId))
                .Select(g => new EstimateLegendItem(g.Key.TakeoffTemplateName, Color.FromHex(g.Key.LineColor), g.Count(), g.Key.SymbolTypeUnicode, g.Key.DrawingToolId))
                .OrderBy(i => i.Name).ToList();
        }
    }
}
