/*
 * Toggle variant of DXButton. It re-exposes, under its own type, the checked-state and grouping
 * members that DXButtonBase already defines. Every property, bindable-property field, accessor and
 * event here forwards straight to the base member. The only behavior it adds is setting
 * IsToggleButton to true in OnAfterCtor before the base step runs, plus a GlobalGroupScope of
 * "DXToggleButton" in place of DXButton's null.
 */
namespace DevExpress.Maui.Core {
    using System;
    using DevExpress.Maui.Core.Internal;
    using Microsoft.Maui.Controls;
    using Microsoft.Maui.Graphics;

    public class DXToggleButton : DXButton {
        /// <summary>
        /// This is the very BindableProperty instance from DXButtonBase, so values set through
        /// either type land in the same slot. Declaring the field together with static Get/Set here
        /// lets the attached property be named through DXToggleButton.
        /// </summary>
        public static readonly BindableProperty IsGroupScopeProperty = DXButtonBase.IsGroupScopeProperty;
        public static bool GetIsGroupScope(BindableObject x) { return DXButtonBase.GetIsGroupScope(x); }
        public static void SetIsGroupScope(BindableObject x, bool value) { DXButtonBase.SetIsGroupScope(x, value); }

        /// <summary>
        /// Aliases of the base properties, so bindings against either field name reach the same
        /// values.
        /// </summary>
        public static readonly BindableProperty GroupNameProperty = DXButtonBase.GroupNameProperty;
        public static readonly BindableProperty AllowUncheckInGroupProperty = DXButtonBase.AllowUncheckInGroupProperty;

        /// <summary>
        /// The new modifier only hides the base member; because it forwards both ways, reading
        /// through a DXButtonBase reference gives the same value.
        /// </summary>
        public new string GroupName {
            get { return base.GroupName; }
            set { base.GroupName = value; }
        }

        public new bool AllowUncheckInGroup {
            get { return base.AllowUncheckInGroup; }
            set { base.AllowUncheckInGroup = value; }
        }

        /// <summary>
        /// The attribute declares the command parameter as a bool described as IsChecked, while the
        /// property simply forwards to base.Command.
        /// </summary>
        [DXCommandParameterType(typeof(bool), Description = "IsChecked")]
        public new System.Windows.Input.ICommand Command {
            get { return base.Command; }
            set { base.Command = value; }
        }
        
        /// <summary>
        /// Same instance as DXButtonBase.IsCheckedProperty, so checking through either type raises
        /// the same change.
        /// </summary>
        public static readonly BindableProperty IsCheckedProperty = DXButtonBase.IsCheckedProperty;
        public new bool IsChecked {
            get { return base.IsChecked; }
            set { base.IsChecked = value; }
        }

        /// <summary>
        /// Twelve checked-state color fields follow (fill, border, text and icon, each for normal,
        /// pressed and disabled), all aliasing DXButtonBase.
        /// </summary>
        public static readonly BindableProperty CheckedBackgroundColorProperty = DXButtonBase.CheckedBackgroundColorProperty;
        public static readonly BindableProperty CheckedPressedBackgroundColorProperty = DXButtonBase.CheckedPressedBackgroundColorProperty;
        public static readonly BindableProperty CheckedDisabledBackgroundColorProperty = DXButtonBase.CheckedDisabledBackgroundColorProperty;
        public new Color CheckedBackgroundColor {
            get { return base.CheckedBackgroundColor; }
            set { base.CheckedBackgroundColor = value; }
        }
        public new Color CheckedPressedBackgroundColor {
            get { return base.CheckedPressedBackgroundColor; }
            set { base.CheckedPressedBackgroundColor = value; }
        }
        public new Color CheckedDisabledBackgroundColor {
            get { return base.CheckedDisabledBackgroundColor; }
            set { base.CheckedDisabledBackgroundColor = value; }
        }
        public static readonly BindableProperty CheckedBorderColorProperty = DXButtonBase.CheckedBorderColorProperty;
        public static readonly BindableProperty CheckedPressedBorderColorProperty = DXButtonBase.CheckedPressedBorderColorProperty;
        public static readonly BindableProperty CheckedDisabledBorderColorProperty = DXButtonBase.CheckedDisabledBorderColorProperty;
        public new Color CheckedBorderColor {
            get { return base.CheckedBorderColor; }
            set { base.CheckedBorderColor = value; }
        }
        public new Color CheckedPressedBorderColor {
            get { return base.CheckedPressedBorderColor; }
            set { base.CheckedPressedBorderColor = value; }
        }
        public new Color CheckedDisabledBorderColor {
            get { return base.CheckedDisabledBorderColor; }
            set { base.CheckedDisabledBorderColor = value; }
        }
        public static readonly BindableProperty CheckedTextColorProperty = DXButtonBase.CheckedTextColorProperty;
        public static readonly BindableProperty CheckedPressedTextColorProperty = DXButtonBase.CheckedPressedTextColorProperty;
        public static readonly BindableProperty CheckedDisabledTextColorProperty = DXButtonBase.CheckedDisabledTextColorProperty;
        public new Color CheckedTextColor {
            get { return base.CheckedTextColor; }
            set { base.CheckedTextColor = value; }
        }
        public new Color CheckedPressedTextColor {
            get { return base.CheckedPressedTextColor; }
            set { base.CheckedPressedTextColor = value; }
        }
        public new Color CheckedDisabledTextColor {
            get { return base.CheckedDisabledTextColor; }
            set { base.CheckedDisabledTextColor = value; }
        }
        
        public static readonly BindableProperty CheckedIconColorProperty = DXButtonBase.CheckedIconColorProperty;
        public static readonly BindableProperty CheckedPressedIconColorProperty = DXButtonBase.CheckedPressedIconColorProperty;
        public static readonly BindableProperty CheckedDisabledIconColorProperty = DXButtonBase.CheckedDisabledIconColorProperty;
        public new Color CheckedIconColor {
            get { return base.CheckedIconColor; }
            set { base.CheckedIconColor = value; }
        }
        public new Color CheckedPressedIconColor {
            get { return base.CheckedPressedIconColor; }
            set { base.CheckedPressedIconColor = value; }
        }
        public new Color CheckedDisabledIconColor {
            get { return base.CheckedDisabledIconColor; }
            set { base.CheckedDisabledIconColor = value; }
        }

        /// <summary>
        /// Add and remove forward to the base event, so a handler attached here is stored there and
        /// runs for changes made through either reference.
        /// </summary>
        public new event EventHandler<ValueChangingEventArgs<bool>> CheckedChanging {
            add { base.CheckedChanging += value; }
            remove { base.CheckedChanging -= value; }
        }
        public new event EventHandler<ValueChangedEventArgs<bool>> CheckedChanged {
            add { base.CheckedChanged += value; }
            remove { base.CheckedChanged -= value; }
        }
        /// <summary>
        /// Replaces DXButton's null scope with the type name "DXToggleButton".
        /// </summary>
        protected override string GlobalGroupScope  => nameof(DXToggleButton);

        public DXToggleButton(): base() { }
        protected override void OnAfterCtor() {
            // Set before base.OnAfterCtor, so the base step runs with the button already marked as
            // a toggle; swapping the two lines would change what that step sees.
            IsToggleButton = true;
            base.OnAfterCtor();
        }
    }
}
