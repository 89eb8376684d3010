using System;
using MvvmCross.ViewModels;

namespace LannoDor.Core.PresentationHints
{
    /// <summary>
    /// Closes the views above the first one showing ViewModelToClearUpTo, then shows the request.
    /// </summary>
    public class ShowViewModelAndClearTopHint : MvxPresentationHint
    {
        public Type ViewModelToClearUpTo { get; set; }

        public MvxViewModelRequest MvxViewModelRequest { get; set; }
    }
}
