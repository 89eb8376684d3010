using System;
using MvvmCross.ViewModels;
using LannoDor.Core.Services.Entities;

namespace LannoDor.Core.PresentationHints
{
    /// <summary>
    /// Lets the user save a copy of the file, then calls CompletionHandler.
    /// </summary>
    public class ShowShareFilePopoverViewModelHint : MvxPresentationHint
    {
        public string FilePath { get; set; }

        public string FileName { get; set; }

        public FileType FileType { get; set; }

        public Action CompletionHandler { get; set; }
    }
}
