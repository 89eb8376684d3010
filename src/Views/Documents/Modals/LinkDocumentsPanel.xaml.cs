/*
 * UserControl for the link-documents panel, exposing one bindable flag, ShowBackButton, backed by
 * a dependency property.
 */
using LannoDor.Core.ViewModels.Documents.Modals;
using System.Windows;
using System.Windows.Controls;

#nullable enable
namespace LannoDor.Views.Documents.Modals
{
  public partial class LinkDocumentsPanel : UserControl
  {
    /// <summary>
    /// Registered with a default of false, so the flag is off unless it is set or bound.
    /// </summary>
    public static readonly 
    #nullable disable
    DependencyProperty ShowBackButtonProperty = DependencyProperty.Register(nameof (ShowBackButton), typeof (bool), typeof (LinkDocumentsPanel), new PropertyMetadata((object) false));

    public bool ShowBackButton
    {
      get => (bool) this.GetValue(LinkDocumentsPanel.ShowBackButtonProperty);
      set => this.SetValue(LinkDocumentsPanel.ShowBackButtonProperty, (object) value);
    }

    public LinkDocumentsPanel() => this.InitializeComponent();
  }
}
