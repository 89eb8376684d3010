namespace LannoDor.Core.ViewModels.Annotations
{
    /// <summary>
    /// One measured segment: its length in the group's unit, or the length typed over it.
    /// </summary>
    public class MeasureStrokeViewModel
    {
        public MeasureStrokeViewModel(int index, double modelLength, double? realLength, double? lengthOverride, string text)
        {
            Index = index;
            ModelLength = modelLength;
            Length = realLength;
            LengthOverride = lengthOverride;
            EffectiveLengthText = text;
            Letter = ((char)('A' + index % 26)).ToString();
        }

        public int Index { get; }

        /// <summary>
        /// In annotation units.
        /// </summary>
        public double ModelLength { get; }

        /// <summary>
        /// In metres; null before the page is calibrated.
        /// </summary>
        public double? Length { get; }

        /// <summary>
        /// In metres.
        /// </summary>
        public double? LengthOverride { get; }

        public double? EffectiveLength => LengthOverride ?? Length;

        public string EffectiveLengthText { get; }

        public string Letter { get; }
    }
}
