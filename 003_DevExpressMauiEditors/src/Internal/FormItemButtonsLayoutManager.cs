/*
 * Lays out a row of two optional children inside the padding of a FormItemButtonsLayout: the
 * content comes first and the button after it. Measure adds up the widths of the visible children
 * and the padding, adds Spacing only when both children are visible, and takes the taller child as
 * the height. ArrangeChildren places the children left to right at the widths that Measure
 * recorded as DesiredSize, so it relies on Measure having run first.
 */
using System;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;

namespace DevExpress.Maui.Editors.Internal {
    internal class FormItemButtonsLayoutManager : LayoutManager {
        public FormItemButtonsLayoutManager(Microsoft.Maui.ILayout layout) : base(layout) {
        }

        FormItemButtonsLayout ItemLayout { get { return (FormItemButtonsLayout)Layout; } }
        IView Content { get { return ItemLayout.Content; } }
        IView Button { get { return ItemLayout.Button; } }
        bool IsButtonVisible { get { return ItemLayout.Button?.IsVisible ?? false; } }
        bool IsContentVisible { get { return ItemLayout?.Content?.IsVisible ?? false; } }

        public override Size Measure(double widthConstraint, double heightConstraint) {
            // Each visible child is measured against the full constraints, not against the space
            // the other child leaves; a hidden or missing child counts as zero size.
            var buttonSize = IsButtonVisible ? Button.Measure(widthConstraint, heightConstraint) : Size.Zero;
            var contentSize = IsContentVisible ? Content.Measure(widthConstraint, heightConstraint) : Size.Zero;
            var width = Layout.Padding.HorizontalThickness + buttonSize.Width + contentSize.Width;
            // Example: padding of 8 on each side, content 100 wide, button 40 and spacing 6 give
            // 16 + 100 + 40 + 6 = 162.
            if(IsButtonVisible && IsContentVisible) {
                width += ItemLayout.Spacing;
            }
            var height = Layout.Padding.VerticalThickness + Math.Max(buttonSize.Height, contentSize.Height);
            var finalSize = new Size(width, height);
            // ResolveConstraints applies any explicit size and the layout's minimum and maximum,
            // and caps the result at the constraint.
            finalSize.Width = ResolveConstraints(widthConstraint, Layout.Width, finalSize.Width, Layout.MinimumWidth, Layout.MaximumWidth);
            finalSize.Height = ResolveConstraints(heightConstraint, Layout.Height, finalSize.Height, Layout.MinimumHeight, Layout.MaximumHeight);
            return finalSize;
        }

        public override Size ArrangeChildren(Rect bounds) {
            var sourceBounds = new Rect(bounds.X + Layout.Padding.Left, bounds.Y + Layout.Padding.Top, bounds.Width - Layout.Padding.HorizontalThickness, bounds.Height - Layout.Padding.VerticalThickness);
            double x = sourceBounds.X;
            if(IsContentVisible) {
                // Each child gets its measured width but the whole inner height, whatever height
                // it measured.
                var contentArea = new Rect(x, sourceBounds.Y, Content.DesiredSize.Width, sourceBounds.Height);
                Content.Arrange(contentArea);
                x += contentArea.Width;
            }
            if(IsButtonVisible) {
                if(IsContentVisible) {
                    x += ItemLayout.Spacing;
                }
                var buttonArea = new Rect(x, sourceBounds.Y, Button.DesiredSize.Width, sourceBounds.Height);
                Button.Arrange(buttonArea);
            }
            // The full bounds are reported as used, even when the children fill less.
            return bounds.Size;
        }
    }
}
