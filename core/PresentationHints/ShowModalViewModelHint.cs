using System;
using MvvmCross.ViewModels;

namespace LannoDor.Core.PresentationHints
{
    /// <summary>
    /// Shows the request as a modal, after closing the views above the first one showing ViewModelToClearUpTo.
    /// </summary>
    public class ShowModalViewModelHint : MvxPresentationHint
    {
        public Type ViewModelToClearUpTo { get; set; }

        public MvxViewModelRequest MvxViewModelRequest { get; set; }
    }
}
