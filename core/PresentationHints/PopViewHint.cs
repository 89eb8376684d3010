using MvvmCross.ViewModels;

namespace LannoDor.Core.PresentationHints
{
    /// <summary>
    /// Closes the top views: the number is the request's NumberOfViewsToPop parameter, or all but the first with ClearAllExceptFirst; within Context when it is set.
    /// </summary>
    public class PopViewHint : MvxPresentationHint
    {
        public const string NumberOfViewsToPop = nameof(NumberOfViewsToPop);

        public MvxViewModelRequest MvxViewModelRequest { get; set; }

        public string Context { get; set; }

        public bool ClearAllExceptFirst { get; set; }
    }
}
