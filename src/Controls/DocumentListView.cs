/*
 * Adds a bindable FolderListTemplate data template to the headered list view and sets a default
 * style keyed to this type. The PART_Folder_List content control is declared as a template part
 * but is not looked up in this class.
 */
using System.Windows;
using System.Windows.Controls;

namespace LannoDor.Controls;

[TemplatePart(Name = FolderListPart, Type = typeof(ContentControl))]
public class DocumentListView : HeaderedListView
{
    private const string FolderListPart = "PART_Folder_List";

    public static readonly DependencyProperty FolderListTemplateProperty =
        DependencyProperty.Register(
            nameof(FolderListTemplate),
            typeof(DataTemplate),
            typeof(DocumentListView),
            new FrameworkPropertyMetadata());

    public DataTemplate FolderListTemplate
    {
        get => (DataTemplate)GetValue(FolderListTemplateProperty);
        set => SetValue(FolderListTemplateProperty, value);
    }

    static DocumentListView()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(DocumentListView), new FrameworkPropertyMetadata(typeof(DocumentListView)));
    }
}
