/*
 * Code-behind for the notes popover: it builds its XAML content and implements IRelativeAboveOf
 * and IHorizontalCenterPopup, adding no members.
 */
using System.Windows.Controls;

using LannoDor.Core.ViewModels.DailyReports.Popovers;

namespace LannoDor.Views.DailyReports.Popovers
{
    /// <summary>
    /// Interaction logic for NotesView.xaml
    /// </summary>
    public partial class NotesView: IRelativeAboveOf, IHorizontalCenterPopup
    {
        public NotesView()
        {
            InitializeComponent();
        }
    }
}
