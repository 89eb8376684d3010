/*
 * Maps a file name or path string to an icon template by its extension, with one template property
 * per icon family set from XAML. Several extensions share a family: for example, all the raster
 * image formats use JpgIconTemplate and the video formats use MovIconTemplate.
 * DocumentToIconDataTemplateSelector derives from this class and passes a document's extension
 * string into it.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace LannoDor.TemplateSelectors.DataTemplateSelector
{
    public class FileIconTemplateSelector : System.Windows.Controls.DataTemplateSelector
    {
        public DataTemplate PdfIconTemplate { get; set; }
        public DataTemplate XlsIconTemplate { get; set; }
        public DataTemplate CsvIconTemplate { get; set; }
        public DataTemplate DocIconTemplate { get; set; }
        public DataTemplate PptIconTemplate { get; set; }
        public DataTemplate TxtIconTemplate { get; set; }
        public DataTemplate EmlIconTemplate { get; set; }
        public DataTemplate OdpIconTemplate { get; set; }
        public DataTemplate JpgIconTemplate { get; set; }
        public DataTemplate PsdIconTemplate { get; set; }
        public DataTemplate MovIconTemplate { get; set; }
        public DataTemplate DwgIconTemplate { get; set; }
        public DataTemplate IfcIconTemplate { get; set; }
        public DataTemplate RvtIconTemplate { get; set; }
        public DataTemplate NwdIconTemplate { get; set; }
        public DataTemplate MppIconTemplate { get; set; }
        public DataTemplate VsdIconTemplate { get; set; }
        public DataTemplate InddIconTemplate { get; set; }
        public DataTemplate SvgIconTemplate { get; set; }
        public DataTemplate EpsIconTemplate { get; set; }
        public DataTemplate AIIconTemplate { get; set; }
        public DataTemplate PlnIconTemplate { get; set; }
        public DataTemplate XerIconTemplate { get; set; }
        public DataTemplate DgnIconTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // A non-string item becomes null, and Path.GetExtension(null) returns null, so the
            // null-conditional ToLower yields null and the switch takes the default branch.
            // Lower-casing makes the match case-insensitive, so "Plan.PDF" gives ".pdf". A name
            // without an extension also reaches the default branch.
            var extension = Path.GetExtension(item as string)?.ToLower();

            switch (extension)
            {
                case ".pdf": return PdfIconTemplate;
                // Old and new Office formats share an icon, for example .xls and .xlsx.
                case ".xlsx":
                case ".xls": return XlsIconTemplate;
                case ".csv":
                case ".ods": return CsvIconTemplate;
                case ".docx":
                case ".doc": return DocIconTemplate;
                case ".pptx":
                case ".ppt": return PptIconTemplate;
                // .odt shares the text icon, .ods shares the CSV icon, and .odp has its own icon.
                case ".txt":
                case ".odt": return TxtIconTemplate;
                case ".eml": return EmlIconTemplate;
                case ".odp": return OdpIconTemplate;
                case ".jpg":
                case ".jpeg":
                case ".gif":
                case ".bmp":
                case ".tif":
                case ".tiff":
                case ".png": return JpgIconTemplate;
                case ".psd": return PsdIconTemplate;
                case ".mp4":
                case ".wmv":
                case ".mov":
                case ".avi":
                case ".flv": return MovIconTemplate;
                case ".dwg":
                case ".dwf":
                case ".dwfx":
                case ".dwt": return DwgIconTemplate;
                // .dxf shares the IFC icon, not the DWG one.
                case ".ifc":
                case ".ifcxml":
                case ".dxf": return IfcIconTemplate;
                case ".rvt":
                case ".rfa": return RvtIconTemplate;
                case ".nwd":
                case ".nwf":
                case ".nwc": return NwdIconTemplate;
                case ".mpp": return MppIconTemplate;
                case ".vsd":
                case ".vsdx": return VsdIconTemplate;
                case ".indd": return InddIconTemplate;
                case ".svg": return SvgIconTemplate;
                case ".eps": return EpsIconTemplate;
                case ".ai": return AIIconTemplate;
                case ".pln": return PlnIconTemplate;
                case ".xer": return XerIconTemplate;
                case ".dgn": return DgnIconTemplate;

                // Unknown extensions, missing extensions and non-string items all get the text
                // icon, so this method returns null only when the chosen template property was
                // never set.
                default: return TxtIconTemplate;
            }
        }

    }
}
