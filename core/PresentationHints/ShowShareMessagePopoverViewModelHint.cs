using System;
using MvvmCross.ViewModels;

namespace LannoDor.Core.PresentationHints
{
    /// <summary>
    /// Opens an e-mail with the message, then calls CompletionHandler.
    /// </summary>
    public class ShowShareMessagePopoverViewModelHint : MvxPresentationHint
    {
        public string Subject { get; set; }

        public string Message { get; set; }

        public Action CompletionHandler { get; set; }
    }
}
