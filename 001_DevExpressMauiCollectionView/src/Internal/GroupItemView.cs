/*
 * Group header view that, when bound to group info, shows a right-docked arrow for the collapsed
 * state, tinted with the theme's Outline color, with the text centered vertically. When it is
 * unbound, it clears those values.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using DevExpress.Maui.Core;
using DevExpress.Maui.Core.Internal;
using Microsoft.Maui.Graphics;

namespace DevExpress.Maui.CollectionView.Internal {
    public class GroupItemView : RotatableItemView {
        protected internal override void UpdateBindings(ElementViewInfo viewInfo) {
            base.UpdateBindings(viewInfo);
            if (viewInfo != null) {
                // A collapsed group shows arrow_group_down and an expanded one shows
                // arrow_group_up; a viewInfo of any type other than GroupItemViewInfo throws
                // InvalidCastException here.
                Icon = ((GroupItemViewInfo)viewInfo).IsCollapsed ? ImageSource.FromFile("arrow_group_down") : ImageSource.FromFile("arrow_group_up");
                IconColor = ThemeManager.Theme.Scheme.Outline;
                IconPlacement = Core.Dock.Right;
                TextVerticalAlignment = TextAlignment.Center;
            } else {
                // ClearValue is used instead of assigning defaults, so default or styled values
                // apply again.
                ClearValue(DXContentPresenter.IconProperty);
                ClearValue(DXContentPresenter.IconColorProperty);
                ClearValue(DXContentPresenter.IconPlacementProperty);
                ClearValue(DXContentPresenterBase.TextVerticalAlignmentProperty);
            }
        }
    }
}
