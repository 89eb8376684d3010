/*
 * Makes the ScrollViewer's protected ScrollInfo reachable from outside code.
 */
namespace LannoDor.Controls;

using System.Windows.Controls;
using System.Windows.Controls.Primitives;

public class DocumentScrollViewer : ScrollViewer
{
    public IScrollInfo GetScrollInfo()
    {
        return this.ScrollInfo;
    }
}
