using LannoDor.Client.Entities.Annotations;
using MvvmCross.ViewModels;

namespace LannoDor.Core.ViewModels.Annotations
{
    /// <summary>
    /// A measure or count group of the open document: its colour, symbol, unit display and how
    /// many markups it holds.
    /// </summary>
    public class MeasureGroupViewModel : MvxNotifyPropertyChanged
    {
        private int _count;
        private bool _isSelected;
        private string _totalText;

        public MeasureGroupViewModel(MeasureGroup model) => Model = model;

        public MeasureGroup Model { get; private set; }

        public Guid Id => Model.Id;

        public string Name => Model.Name;

        public Color Color => Color.FromHex(Model.Color);

        public Color GroupColor => Color;

        public bool IsDefault => Model.IsDefault;

        public bool IsCountGroup => Model.IsCountGroup;

        public CountType CountType => Model.CountType;

        public DisplayUnitType DisplayUnitType => Model.DisplayUnitType;

        /// <summary>
        /// The markups in the group: taps for a count group.
        /// </summary>
        public int Count
        {
            get => _count;
            set => SetProperty(ref _count, value);
        }

        /// <summary>
        /// The sum of the group's measured lengths, for measure groups.
        /// </summary>
        public string TotalText
        {
            get => _totalText;
            set => SetProperty(ref _totalText, value);
        }

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        public void Update(MeasureGroup model)
        {
            Model = model;
            RaiseAllPropertiesChanged();
        }
    }
}
