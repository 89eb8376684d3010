/*
 * Maps a ThreeState value to one of three templates named after its members. Null, other item
 * types and undefined enum values are handled by the base selector.
 */
using System.Windows;
using System.Windows.Controls;
using LannoDor.Core.Helpers;

namespace LannoDor.TemplateSelectors.DataTemplateSelector
{
	public class ThreeStateTemplateSelector : System.Windows.Controls.DataTemplateSelector
	{
		public DataTemplate One { get; set; }
		public DataTemplate Two { get; set; }
		public DataTemplate Three { get; set; }

		public override DataTemplate SelectTemplate(
			object item,
			DependencyObject container)
		{
			var thresholdState = item as ThreeState?;
			if (!thresholdState.HasValue)
			{
				return base.SelectTemplate(item, container);
			}

			switch (thresholdState.Value)
			{
				case ThreeState.One:
					return this.One;

				case ThreeState.Two:
					return this.Two;

				case ThreeState.Three:
					return this.Three;
				// Catches integers cast to ThreeState that fall outside the three named members.
				default:
					return base.SelectTemplate(item, container);
			}
		}
	}
}
