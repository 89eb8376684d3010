namespace LannoDor.Core.Helpers
{
    /// <summary>
    /// A value with three states. The converters name them StateOne..StateThree and the template
    /// selector One..Three: both names stand for the same values.
    /// </summary>
    public enum ThreeState
    {
        StateOne,
        StateTwo,
        StateThree,
        One = StateOne,
        Two = StateTwo,
        Three = StateThree
    }
}
