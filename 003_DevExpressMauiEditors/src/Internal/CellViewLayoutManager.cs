/*
 * Measures and places a form item's parts through one routine, Place, in two passes. Measure calls
 * it with arrange false, so each visible part is measured against the width left for it.
 * ArrangeChildren calls it with arrange true, so the parts reuse the DesiredSize from that measure
 * and are placed inside the padded bounds. Arranging therefore depends on a measure having run
 * first over the same parts. A null or hidden part counts as zero size and adds no
 * HorizontalIndent.
 */
using System;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;

namespace DevExpress.Maui.Editors.Internal {
	/// <summary>
	/// Lays out a form item: one row of image, text (TextLabel over DetailLabel, overlapping by
	/// TextDetailOverlap), inline content (which takes the width left) and arrow, HorizontalIndent
	/// apart; Content under the row from the text's left edge, VerticalIndent below it; and the
	/// separator along the bottom. The image and arrow are centred on the row, or on the text label
	/// when ImageAlignToText or ArrowAlignToText is set.
	/// </summary>
	internal class CellViewLayoutManager : LayoutManager {
		public CellViewLayoutManager(FormItemLayout layout) : base(layout) {
		}

		FormItemLayout ItemLayout { get { return (FormItemLayout)Layout; } }

		public override Size Measure(double widthConstraint, double heightConstraint) {
			Thickness padding = Layout.Padding;
			// The height is unbounded so that the parts report their natural height. For example,
			// widthConstraint 300 with padding 10 on each side gives 280 to share.
			Rect area = new Rect(0, 0, widthConstraint - padding.HorizontalThickness, double.PositiveInfinity);
			Size size = Place(area, false);
			// With an unbounded width the result is the parts' own width plus padding; otherwise
			// the item takes the whole constraint.
			double width = double.IsInfinity(widthConstraint) ? size.Width + padding.HorizontalThickness : widthConstraint;
			var finalSize = new Size(width, size.Height + padding.VerticalThickness);
			// Explicit Width and Height, and the minimum and maximum sizes, still override the
			// computed size here.
			finalSize.Width = ResolveConstraints(widthConstraint, Layout.Width, finalSize.Width, Layout.MinimumWidth, Layout.MaximumWidth);
			finalSize.Height = ResolveConstraints(heightConstraint, Layout.Height, finalSize.Height, Layout.MinimumHeight, Layout.MaximumHeight);
			return finalSize;
		}
		public override Size ArrangeChildren(Rect bounds) {
			Thickness padding = Layout.Padding;
			// The parts fill the bounds less the padding, and the full bounds size is reported
			// back.
			Place(new Rect(bounds.X + padding.Left, bounds.Y + padding.Top, bounds.Width - padding.HorizontalThickness, bounds.Height - padding.VerticalThickness), true);
			return bounds.Size;
		}

		/// <summary>
		/// Measures the parts and, when arrange is set, places them in area; returns the size the
		/// parts take.
		/// </summary>
		Size Place(Rect area, bool arrange) {
			FormItemLayout layout = ItemLayout;
			double indent = layout.HorizontalIndent;
			// A negative width, for example when the padding is larger than the constraint, is
			// clamped to 0.
			double width = double.IsInfinity(area.Width) ? double.PositiveInfinity : Math.Max(0, area.Width);
			Size image = MeasurePart(layout.ImageContent, width, arrange);
			Size arrow = MeasurePart(layout.ArrowContent, width, arrange);
			double textLeft = image.Width > 0 ? image.Width + indent : 0;
			// Rest is the width of the text column. For example, width 300, image 24, arrow 16 and
			// indent 8 give textLeft 32 and rest 300 - 32 - 24 = 244.
			double rest = Math.Max(0, width - textLeft - (arrow.Width > 0 ? arrow.Width + indent : 0));
			Size text = MeasurePart(layout.TextLabel, rest, arrange);
			Size detail = MeasurePart(layout.DetailLabel, rest, arrange);
			double textWidth = Math.Max(text.Width, detail.Width);
			// The overlap is only taken off when both labels are shown.
			double textHeight = text.Height + detail.Height - (text.Height > 0 && detail.Height > 0 ? layout.TextDetailOverlap : 0);
			double inlineLeft = textLeft + (textWidth > 0 ? textWidth + indent : 0);
			// Inline content gets what the text column and arrow leave. Continuing the example,
			// text 100 wide gives inlineLeft 140 and inlineWidth 300 - 140 - 24 = 136. When the
			// width is unbounded, rest is also unbounded and stays so.
			double inlineWidth = double.IsInfinity(rest) ? rest : Math.Max(0, width - inlineLeft - (arrow.Width > 0 ? arrow.Width + indent : 0));
			Size inline = MeasurePart(layout.InlineContent, inlineWidth, arrange);
			double rowHeight = Math.Max(Math.Max(image.Height, textHeight), Math.Max(inline.Height, arrow.Height));
			Size content = MeasurePart(layout.Content, rest, arrange);
			double contentTop = rowHeight + (content.Height > 0 ? layout.VerticalIndent : 0);
			Size separator = MeasurePart(layout.Separator, width, arrange);
			double height = contentTop + content.Height + separator.Height;
			if(arrange) {
				double x = area.X, y = area.Y;
				// With an unbounded width, the row ends just after the arrow, which follows the
				// inline content.
				double rowWidth = double.IsInfinity(width) ? inlineLeft + inline.Width + (arrow.Width > 0 ? arrow.Width + indent : 0) : width;
				double textTop = y + (rowHeight - textHeight) / 2;
				ArrangePart(layout.ImageContent, new Rect(x, layout.ImageAlignToText ? textTop + text.Height / 2 - image.Height / 2 : y + (rowHeight - image.Height) / 2, image.Width, image.Height));
				ArrangePart(layout.TextLabel, new Rect(x + textLeft, textTop, textWidth, text.Height));
				// The detail label starts where the text label ends, moved up by the overlap.
				ArrangePart(layout.DetailLabel, new Rect(x + textLeft, textTop + text.Height - (text.Height > 0 ? layout.TextDetailOverlap : 0), textWidth, detail.Height));
				ArrangePart(layout.InlineContent, new Rect(x + inlineLeft, y + (rowHeight - inline.Height) / 2, double.IsInfinity(inlineWidth) ? inline.Width : inlineWidth, inline.Height));
				// The arrow is right-aligned to the row.
				ArrangePart(layout.ArrowContent, new Rect(x + rowWidth - arrow.Width, layout.ArrowAlignToText ? textTop + text.Height / 2 - arrow.Height / 2 : y + (rowHeight - arrow.Height) / 2, arrow.Width, arrow.Height));
				ArrangePart(layout.Content, new Rect(x + textLeft, y + contentTop, content.Width, content.Height));
				ArrangePart(layout.Separator, new Rect(x, y + height - separator.Height, rowWidth, separator.Height));
			}
			// With an unbounded width, the reported width is the wider of the row and the content
			// under it.
			return new Size(double.IsInfinity(width) ? Math.Max(inlineLeft + inline.Width + (arrow.Width > 0 ? arrow.Width + indent : 0), textLeft + content.Width) : width, height);
		}
		static Size MeasurePart(View view, double width, bool arrange) {
			if(view == null || !view.IsVisible)
				return Size.Zero;
			// During arrange the width is ignored and the cached DesiredSize is used.
			return arrange ? view.DesiredSize : ((IView)view).Measure(width, double.PositiveInfinity);
		}
		static void ArrangePart(View view, Rect bounds) {
			if(view != null && view.IsVisible)
				((IView)view).Arrange(bounds);
		}
	}
}
