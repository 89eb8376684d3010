/*
 * Extends the extension-based icon selector for Document items. Documents whose hyperlinks are not
 * yet parsed show a processing icon, multipage documents show a multipage icon, and the rest use
 * the extension lookup.
 */
using System.Windows;
using LannoDor.Client.Entities;

namespace LannoDor.TemplateSelectors.DataTemplateSelector
{
    public class DocumentToIconDataTemplateSelector : FileIconTemplateSelector
    {
        public DataTemplate IconPdfMultiPageTemplate { get; set; }
        public DataTemplate IconFileSmartLinkProcessing { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (!(item is Document document))
            {
                return base.SelectTemplate(item, container);
            }

            if (!document.HyperlinksParsed)
            {
                return IconFileSmartLinkProcessing;
            }

            if (!document.IsMultipage)
            {
                // Passes the extension string instead of the document because the base lookup only
                // reads strings; Path.GetExtension on ".pdf" returns ".pdf".
                return base.SelectTemplate(document.FileExtension, container);
            }

            return IconPdfMultiPageTemplate;
        }
    }
}
