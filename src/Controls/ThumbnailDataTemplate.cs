/*
 * A Grid with a Scale value that stays 1 unless set.
 */
using System.Windows;
using System.Windows.Controls;

namespace LannoDor.Controls
{
    internal class ThumbnailDataTemplate : Grid
    {
        public ThumbnailDataTemplate()
        {
        }

        public double Scale { get; set; } = 1;
    }
}
