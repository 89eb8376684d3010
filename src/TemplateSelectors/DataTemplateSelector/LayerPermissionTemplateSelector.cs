/*
 * Maps a LayerPermission value to one of four icon templates that are set from outside, so each
 * permission level can show its own icon. Anything that is not a LayerPermission, or an undefined
 * permission value, is left to the base selector.
 */
using System.Windows;
using System.Windows.Controls;
using LannoDor.Client.Entities.Annotations;

namespace LannoDor.TemplateSelectors.DataTemplateSelector
{
	public class LayerPermissionTemplateSelector : System.Windows.Controls.DataTemplateSelector
	{
		public System.Windows.DataTemplate PublicReadIconDataTemplate { get; set; }
		public DataTemplate PublicWriteIconDataTemplate { get; set; }
		public DataTemplate SharedIconDataTemplate { get; set; }
		public DataTemplate PrivateIconDataTemplate { get; set; }

		public override DataTemplate SelectTemplate(
			object item,
			DependencyObject container)
		{
			// The nullable cast has no value when item is null or is not a boxed LayerPermission.
			var layerPermission = item as LayerPermission?;

			if (!layerPermission.HasValue)
			{
				return base.SelectTemplate(item, container);
			}

			switch (layerPermission.Value)
			{
				case LayerPermission.Private:
					return PrivateIconDataTemplate;
				case LayerPermission.PublicRead:
					return PublicReadIconDataTemplate;
				case LayerPermission.PublicWrite:
					return PublicWriteIconDataTemplate;
				case LayerPermission.Shared:
					return SharedIconDataTemplate;
				default:
					return base.SelectTemplate(item, container);
			}
		}
	}
}
