/*
 * Selects the toolbar template for an annotation tool from a pair made of a shape type and a tool
 * state. The shape picks which of the eight template pairs is used, and the state picks the normal
 * or locked member of that pair. The switch sends each shape to a small helper that repeats one
 * rule, so a new shape needs a property pair, a helper and a case. Items that are not this pair go
 * to the base selector.
 */
using System.Windows;
using System.Windows.Controls;
using LannoDor.Client.Entities.Annotations;
using LannoDor.Core.ViewModels;
using LannoDor.Core.ViewModels.Viewer;

namespace LannoDor.TemplateSelectors.DataTemplateSelector
{
	public class ShapeToggleDataTemplateSelector : System.Windows.Controls.DataTemplateSelector
	{
		public DataTemplate NormalPolygon { get; set; }
		/// <summary>
		/// Each shape has a Normal and a Locked template; a pair left unset makes that shape return
		/// null.
		/// </summary>
		public DataTemplate LockedPolygon { get; set; }

		public DataTemplate NormalPolyCloud { get; set; }
		public DataTemplate LockedPolyCloud { get; set; }

		public DataTemplate NormalPolyLine { get; set; }
		public DataTemplate LockedPolyLine { get; set; }

		public DataTemplate NormalSquare { get; set; }
		public DataTemplate LockedSquare { get; set; }

		public DataTemplate NormalCircle { get; set; }
		public DataTemplate LockedCircle { get; set; }

		public DataTemplate NormalCross { get; set; }
		public DataTemplate LockedCross { get; set; }

		public DataTemplate NormalCheckmark { get; set; }
		public DataTemplate LockedCheckmark { get; set; }

		public DataTemplate NormalLine { get; set; }
		public DataTemplate LockedLine { get; set; }

		public override DataTemplate SelectTemplate(
			object item,
			DependencyObject container)
		{
			// AnnotationShapeAndState must be a value type for this nullable cast, and the result
			// has no value for null or any other item type.
			var annotationToolState = item as AnnotationShapeAndState?;
			if (!annotationToolState.HasValue)
			{
				return base.SelectTemplate(item, container);
			}

			switch (annotationToolState.Value.AnnotationType)
			{
				case AnnotationType.Circle:
					return this.GetCircleTemplate(annotationToolState.Value.State);

				case AnnotationType.Cross:
					return this.GetCrossTemplate(annotationToolState.Value.State);

				case AnnotationType.Line:
					return this.GetLineTemplate(annotationToolState.Value.State);
				case AnnotationType.Checkmark:
					return this.GetCheckmarkTemplate(annotationToolState.Value.State);
				
				case AnnotationType.PolyLine:
					return this.GetPolyLineTemplate(annotationToolState.Value.State);
				case AnnotationType.PolyCloud:
					return this.GetPolyCloudTemplate(annotationToolState.Value.State);
				case AnnotationType.Polygon:
					return this.GetPolygonTemplate(annotationToolState.Value.State);


				// Square and every AnnotationType without its own case land here, so an unlisted
				// shape shows the square template.
				default:
					return this.GetSquareTemplate(annotationToolState.Value.State);
			}
		}

		/// <summary>
		/// Only AnnotationToolState.Disabled yields the locked template, and every other state
		/// yields the normal one. The helpers below follow the same rule.
		/// </summary>
		private System.Windows.DataTemplate GetPolygonTemplate(
			AnnotationToolState state)
		{
			if (state == AnnotationToolState.Disabled)
			{
				return this.LockedPolygon;
			}

			return this.NormalPolygon;
		}

		private System.Windows.DataTemplate GetPolyCloudTemplate(
			AnnotationToolState state)
		{
			if (state == AnnotationToolState.Disabled)
			{
				return this.LockedPolyCloud;
			}

			return this.NormalPolyCloud;
		}

		private System.Windows.DataTemplate GetPolyLineTemplate(
			AnnotationToolState state)
		{
			if (state == AnnotationToolState.Disabled)
			{
				return this.LockedPolyLine;
			}

			return this.NormalPolyLine;
		}

		private System.Windows.DataTemplate GetLineTemplate(
			AnnotationToolState state)
		{
			if (state == AnnotationToolState.Disabled)
			{
				return this.LockedLine;
			}

			return this.NormalLine;
		}

		private System.Windows.DataTemplate GetCircleTemplate(
			AnnotationToolState state)
		{
			if (state == AnnotationToolState.Disabled)
			{
				return this.LockedCircle;
			}

			return this.NormalCircle;
		}

		private System.Windows.DataTemplate GetCrossTemplate(
			AnnotationToolState state)
		{
			if (state == AnnotationToolState.Disabled)
			{
				return this.LockedCross;
			}

			return this.NormalCross;
		}

		private System.Windows.DataTemplate GetCheckmarkTemplate(
			AnnotationToolState state)
		{
			if (state == AnnotationToolState.Disabled)
			{
				return this.LockedCheckmark;
			}

			return this.NormalCheckmark;
		}

		/// <summary>
		/// This helper is also the fallback for shape types that have no case of their own in
		/// SelectTemplate.
		/// </summary>
		private System.Windows.DataTemplate GetSquareTemplate(
			AnnotationToolState state)
		{
			if (state == AnnotationToolState.Disabled)
			{
				return this.LockedSquare;
			}

			return this.NormalSquare;
		}
	}
}
