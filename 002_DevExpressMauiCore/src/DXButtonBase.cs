/*
 * Base for the library's buttons. Platform press, release and click notifications arrive through
 * MAUI's IButton and become a pressed look, a Clicked event and a command call; for a toggle
 * button a click also changes IsChecked. Every IsChecked change passes a coercion step that raises
 * the cancellable CheckedChanging. A committed check unchecks same-named buttons in the same
 * scope, re-evaluates the enabled state and redraws. Group membership is kept in one static list
 * of weak references shared by all instances. Padding, border and corner use the Appearance
 * default unless the property is set; colours use the button's own property when it is not null,
 * else the Appearance default, chosen by the disabled, pressed and checked state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using DevExpress.Maui.Core.Internal;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace DevExpress.Maui.Core {
    public enum DXButtonType { Accent, Filled, Outlined, Text, ToolButton }

    /// <summary>
    /// A button showing content and an icon. A tap (IButton.Clicked) raises Clicked and runs
    /// Command; a toggle button first flips IsChecked and passes it as the command parameter.
    /// Toggle buttons with the same GroupName in one group scope check exclusively: checking one
    /// unchecks the others.
    /// </summary>
    public abstract class DXButtonBase : DXContentPresenter, IButton {
        static readonly BPRegistrar<DXButtonBase> BP = new BPRegistrar<DXButtonBase>();

        /// <summary>
        /// Changing the command moves the CanExecuteChanged subscription from the old command to
        /// the new one, so only the current command can enable or disable the button.
        /// </summary>
        public static readonly BindableProperty CommandProperty = BP.Create<ICommand>(nameof(Command), null, (x, ov, nv) => x.OnCommandChanged(ov, nv));
        /// <summary>
        /// Marks an element whose descendants form one group scope.
        /// </summary>
        public static readonly BindableProperty IsGroupScopeProperty = BindableProperty.CreateAttached("IsGroupScope", typeof(bool), typeof(DXButtonBase), false);
        /// <summary>
        /// Only the first non-empty name registers the button in the static member list. Renames
        /// need no new entry, because unchecking compares each member's current GroupName.
        /// </summary>
        public static readonly BindableProperty GroupNameProperty = BP.Create<string>(nameof(GroupName), null, (x, ov, nv) => x.OnGroupNameChanged());
        public static readonly BindableProperty AllowUncheckInGroupProperty = BP.Create<bool>(nameof(AllowUncheckInGroup), false);
        /// <summary>
        /// The coercer runs before the changed callback and can veto a change through
        /// CheckedChanging. The two-way mode lets a bound source see changes from taps and from
        /// group unchecking.
        /// </summary>
        public static readonly BindableProperty IsCheckedProperty = BP.Create<bool>(nameof(IsChecked), false, (x, ov, nv) => x.OnIsCheckedChanged(ov, nv), coerce: (x, v) => x.CoerceIsChecked(v), mode: BindingMode.TwoWay);
        public static readonly BindableProperty UseRippleEffectProperty = BP.Create<bool?>(nameof(UseRippleEffect), null);

        public static readonly BindableProperty TextColorProperty = CreateColorProperty(nameof(TextColor));
        public static readonly BindableProperty PressedTextColorProperty = CreateColorProperty(nameof(PressedTextColor));
        public static readonly BindableProperty DisabledTextColorProperty = CreateColorProperty(nameof(DisabledTextColor));
        public static readonly BindableProperty CheckedTextColorProperty = CreateColorProperty(nameof(CheckedTextColor));
        public static readonly BindableProperty CheckedPressedTextColorProperty = CreateColorProperty(nameof(CheckedPressedTextColor));
        public static readonly BindableProperty CheckedDisabledTextColorProperty = CreateColorProperty(nameof(CheckedDisabledTextColor));
        public static readonly BindableProperty CheckedBackgroundColorProperty = CreateColorProperty(nameof(CheckedBackgroundColor));
        public static readonly BindableProperty CheckedPressedBackgroundColorProperty = CreateColorProperty(nameof(CheckedPressedBackgroundColor));
        public static readonly BindableProperty CheckedDisabledBackgroundColorProperty = CreateColorProperty(nameof(CheckedDisabledBackgroundColor));
        public static readonly BindableProperty CheckedBorderColorProperty = CreateColorProperty(nameof(CheckedBorderColor));
        public static readonly BindableProperty CheckedPressedBorderColorProperty = CreateColorProperty(nameof(CheckedPressedBorderColor));
        public static readonly BindableProperty CheckedDisabledBorderColorProperty = CreateColorProperty(nameof(CheckedDisabledBorderColor));
        public static readonly BindableProperty CheckedIconColorProperty = CreateColorProperty(nameof(CheckedIconColor));
        public static readonly BindableProperty CheckedPressedIconColorProperty = CreateColorProperty(nameof(CheckedPressedIconColor));
        public static readonly BindableProperty CheckedDisabledIconColorProperty = CreateColorProperty(nameof(CheckedDisabledIconColor));

        /// <summary>
        /// Colour properties default to null, which lets the Appearance default apply. Any change
        /// redraws the text and the icon.
        /// </summary>
        static BindableProperty CreateColorProperty(string name) {
            return BP.Create<Color>(name, null, (x, ov, nv) => x.UpdateVisuals());
        }

        public static bool GetIsGroupScope(BindableObject x) { return (bool)x.GetValue(IsGroupScopeProperty); }
        public static void SetIsGroupScope(BindableObject x, bool value) { x.SetValue(IsGroupScopeProperty, value); }

        public ICommand Command {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }
        public string GroupName {
            get { return (string)GetValue(GroupNameProperty); }
            set { SetValue(GroupNameProperty, value); }
        }
        /// <summary>
        /// Whether a tap may uncheck the checked button of a group, leaving none checked.
        /// </summary>
        public bool AllowUncheckInGroup {
            get { return (bool)GetValue(AllowUncheckInGroupProperty); }
            set { SetValue(AllowUncheckInGroupProperty, value); }
        }
        public bool IsChecked {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }
        /// <summary>
        /// Null leaves the choice to the button type (ActualUseRippleEffect).
        /// </summary>
        public bool? UseRippleEffect {
            get { return (bool?)GetValue(UseRippleEffectProperty); }
            set { SetValue(UseRippleEffectProperty, value); }
        }
        public Color TextColor {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }
        public Color PressedTextColor {
            get { return (Color)GetValue(PressedTextColorProperty); }
            set { SetValue(PressedTextColorProperty, value); }
        }
        public Color DisabledTextColor {
            get { return (Color)GetValue(DisabledTextColorProperty); }
            set { SetValue(DisabledTextColorProperty, value); }
        }
        public Color CheckedTextColor {
            get { return (Color)GetValue(CheckedTextColorProperty); }
            set { SetValue(CheckedTextColorProperty, value); }
        }
        public Color CheckedPressedTextColor {
            get { return (Color)GetValue(CheckedPressedTextColorProperty); }
            set { SetValue(CheckedPressedTextColorProperty, value); }
        }
        public Color CheckedDisabledTextColor {
            get { return (Color)GetValue(CheckedDisabledTextColorProperty); }
            set { SetValue(CheckedDisabledTextColorProperty, value); }
        }
        public Color CheckedBackgroundColor {
            get { return (Color)GetValue(CheckedBackgroundColorProperty); }
            set { SetValue(CheckedBackgroundColorProperty, value); }
        }
        public Color CheckedPressedBackgroundColor {
            get { return (Color)GetValue(CheckedPressedBackgroundColorProperty); }
            set { SetValue(CheckedPressedBackgroundColorProperty, value); }
        }
        public Color CheckedDisabledBackgroundColor {
            get { return (Color)GetValue(CheckedDisabledBackgroundColorProperty); }
            set { SetValue(CheckedDisabledBackgroundColorProperty, value); }
        }
        public Color CheckedBorderColor {
            get { return (Color)GetValue(CheckedBorderColorProperty); }
            set { SetValue(CheckedBorderColorProperty, value); }
        }
        public Color CheckedPressedBorderColor {
            get { return (Color)GetValue(CheckedPressedBorderColorProperty); }
            set { SetValue(CheckedPressedBorderColorProperty, value); }
        }
        public Color CheckedDisabledBorderColor {
            get { return (Color)GetValue(CheckedDisabledBorderColorProperty); }
            set { SetValue(CheckedDisabledBorderColorProperty, value); }
        }
        public Color CheckedIconColor {
            get { return (Color)GetValue(CheckedIconColorProperty); }
            set { SetValue(CheckedIconColorProperty, value); }
        }
        public Color CheckedPressedIconColor {
            get { return (Color)GetValue(CheckedPressedIconColorProperty); }
            set { SetValue(CheckedPressedIconColorProperty, value); }
        }
        public Color CheckedDisabledIconColor {
            get { return (Color)GetValue(CheckedDisabledIconColorProperty); }
            set { SetValue(CheckedDisabledIconColorProperty, value); }
        }

        public event EventHandler Clicked;
        /// <summary>
        /// Raised before IsChecked changes, whether by a tap or from code; Cancel keeps the old
        /// value.
        /// </summary>
        public event EventHandler<ValueChangingEventArgs<bool>> CheckedChanging;
        public event EventHandler<ValueChangedEventArgs<bool>> CheckedChanged;

        /// <summary>
        /// OnAfterCtor runs from this base constructor, so an override executes before the body of
        /// any derived constructor. Here it draws the initial state.
        /// </summary>
        protected DXButtonBase() {
            OnAfterCtor();
        }
        protected virtual void OnAfterCtor() {
            UpdateVisuals();
        }

        /// <summary>
        /// Set by derived types. While it is false, taps never touch IsChecked and the command
        /// parameter is null.
        /// </summary>
        protected bool IsToggleButton { get; set; }
        /// <summary>
        /// True between IButton.Pressed and IButton.Released; it only selects the pressed colours.
        /// </summary>
        bool IsPressed { get; set; }
        /// <summary>
        /// The scope buttons share when no ancestor is marked with IsGroupScope; null means such
        /// buttons form no group.
        /// </summary>
        protected virtual string GlobalGroupScope => null;
        /// <summary>
        /// In this class, an unset UseRippleEffect means the ripple is used; a derived type can
        /// override this to pick its own default.
        /// </summary>
        protected internal virtual bool ActualUseRippleEffect => UseRippleEffect ?? true;

        /// <summary>
        /// The cast relies on CreateActualAppearance; an override that returns any other Appearance
        /// type makes this property throw InvalidCastException.
        /// </summary>
        protected new Appearance ActualAppearance => (Appearance)base.ActualAppearance;
        protected override DXViewBaseCore.Appearance CreateActualAppearance() {
            return new Appearance(this);
        }
        /// <summary>
        /// Appearance defaults follow the theme, so a theme change must redraw with the new
        /// defaults.
        /// </summary>
        protected override void OnThemeChanged() {
            base.OnThemeChanged();
            UpdateVisuals();
        }

        #region Tap and command
        void IButton.Pressed() {
            IsPressed = true;
            UpdateVisuals();
        }
        void IButton.Released() {
            IsPressed = false;
            UpdateVisuals();
        }
        /// <summary>
        /// A disabled button ignores taps. A toggle button flips IsChecked first, except that the
        /// checked button of a group stays checked unless AllowUncheckInGroup is set.
        /// </summary>
        void IButton.Clicked() {
            if(!IsEnabled) return;
            // An unchecked button always checks. A checked one unchecks unless it is in a group
            // and AllowUncheckInGroup is off. Example: A and B share GroupName "g" in one scope
            // and A is checked. Tapping A leaves it checked; tapping B checks B and, through
            // OnIsCheckedChanged, unchecks A.
            if(IsToggleButton && (!IsChecked || !IsInGroup || AllowUncheckInGroup))
                IsChecked = !IsChecked;
            // Clicked and the command still run when the flip was refused, or cancelled by
            // CheckedChanging.
            Clicked?.Invoke(this, EventArgs.Empty);
            // Read after the flip, so a toggle's command gets the new IsChecked, or the old value
            // if the change was cancelled.
            object parameter = CommandParameter;
            if(Command != null && Command.CanExecute(parameter))
                Command.Execute(parameter);
        }
        object CommandParameter => IsToggleButton ? IsChecked : null;

        /// <summary>
        /// A command that cannot execute disables the button, as with MAUI's Button.
        /// </summary>
        protected override bool IsEnabledCore => base.IsEnabledCore && (Command?.CanExecute(CommandParameter) ?? true);

        void OnCommandChanged(ICommand oldValue, ICommand newValue) {
            if(oldValue != null) oldValue.CanExecuteChanged -= OnCanExecuteChanged;
            if(newValue != null) newValue.CanExecuteChanged += OnCanExecuteChanged;
            // Re-evaluates IsEnabledCore against the new command at once, without waiting for it
            // to raise CanExecuteChanged.
            RefreshIsEnabledProperty();
        }
        void OnCanExecuteChanged(object sender, EventArgs e) {
            RefreshIsEnabledProperty();
        }
        #endregion

        #region Checked state and groups
        /// <summary>
        /// Weak references let a registered button still be collected. The list is static, so
        /// buttons of every page share it, and scopes keep their groups apart.
        /// </summary>
        static readonly List<WeakReference<DXButtonBase>> groupMembers = new List<WeakReference<DXButtonBase>>();
        /// <summary>
        /// Stays true once set, so a button is added to the list at most once.
        /// </summary>
        bool isGroupMember;

        bool CoerceIsChecked(bool value) {
            // Setting the current value raises no CheckedChanging.
            if(value == IsChecked) return value;
            var args = new ValueChangingEventArgs<bool>(IsChecked, value);
            CheckedChanging?.Invoke(this, args);
            // A cancelled change returns the old value, so the property does not change and
            // OnIsCheckedChanged does not run.
            return args.Cancel ? IsChecked : value;
        }
        void OnIsCheckedChanged(bool oldValue, bool newValue) {
            // Group members are unchecked before CheckedChanged, so handlers see the group already
            // settled. Each member goes through its own coercion, so a member's CheckedChanging
            // can keep that member checked.
            if(newValue) UncheckGroupMembers();
            // For a toggle, IsEnabledCore asks Command.CanExecute with IsChecked as its parameter,
            // so the enabled state must be rechecked after every change.
            RefreshIsEnabledProperty();
            UpdateVisuals();
            CheckedChanged?.Invoke(this, new ValueChangedEventArgs<bool>(oldValue, newValue));
        }
        void OnGroupNameChanged() {
            if(isGroupMember || string.IsNullOrEmpty(GroupName)) return;
            isGroupMember = true;
            // Dead references are pruned only here, when another button joins.
            groupMembers.RemoveAll(x => !x.TryGetTarget(out _));
            groupMembers.Add(new WeakReference<DXButtonBase>(this));
        }
        /// <summary>
        /// The nearest ancestor marked with IsGroupScope, else GlobalGroupScope.
        /// </summary>
        object GroupScope => this.GetParents().FirstOrDefault(x => GetIsGroupScope(x)) ?? (object)GlobalGroupScope;
        /// <summary>
        /// Both conditions matter. A named button outside any scope neither unchecks others nor is
        /// kept checked when tapped again.
        /// </summary>
        bool IsInGroup => !string.IsNullOrEmpty(GroupName) && GroupScope != null;

        void UncheckGroupMembers() {
            if(!IsInGroup) return;
            // Scopes compare with Equals: either the same marked ancestor element, or equal
            // GlobalGroupScope strings anywhere in the app.
            object scope = GroupScope;
            // Iterates a copy, because setting IsChecked on a member runs that member's event
            // handlers, which may register new buttons.
            foreach(WeakReference<DXButtonBase> reference in groupMembers.ToArray()) {
                if(!reference.TryGetTarget(out DXButtonBase button) || button == this) continue;
                // Only members that are still checked and have the same current name and scope are
                // cleared. A button renamed after registration no longer matches.
                if(button.IsChecked && button.GroupName == GroupName && Equals(button.GroupScope, scope))
                    button.IsChecked = false;
            }
        }
        #endregion

        #region Look
        /// <summary>
        /// An explicit Padding wins; otherwise the type's default for what is shown: content only,
        /// icon only, or content with the icon on one side.
        /// </summary>
        protected override Thickness ActualPadding {
            get {
                if(IsSet(PaddingProperty)) return Padding;
                Appearance appearance = ActualAppearance;
                // With no icon, the content padding applies even when there is no content.
                if(Icon == null) return appearance.DefaultPaddingContent;
                if(ContentConnector.ActualView == null) return appearance.DefaultPaddingIcon;
                // Example: with an icon, content present and IconPlacement Top, the result is
                // DefaultPaddingContentWidthTopIcon. Any placement other than Left, Right or Top
                // falls to the bottom default.
                switch(IconPlacement) {
                    case Dock.Left: return appearance.DefaultPaddingContentWithLeftIcon;
                    case Dock.Right: return appearance.DefaultPaddingContentWidthRightIcon;
                    case Dock.Top: return appearance.DefaultPaddingContentWidthTopIcon;
                    default: return appearance.DefaultPaddingContentWidthBottomIcon;
                }
            }
        }
        /// <summary>
        /// An explicitly set BorderThickness wins, even if it equals the default.
        /// </summary>
        protected override Thickness ActualBorderThickness => IsSet(BorderThicknessProperty) ? BorderThickness : ActualAppearance.DefaultBorderThickness;
        CornerRadius ActualCornerRadius => IsSet(CornerRadiusProperty) ? CornerRadius : ActualAppearance.DefaultCornerRadius;
        protected override double ActualIconIndent => ActualAppearance.DefaultIconIndent;

        Color ActualTextColor {
            get {
                Appearance a = ActualAppearance;
                // Disabled outranks pressed, and pressed outranks normal, each with its checked
                // variant. For example, a disabled, pressed, checked button uses
                // CheckedDisabledTextColor.
                if(!IsEnabled) return IsChecked ? a.CheckedDisabledTextColor : a.DisabledTextColor;
                if(IsPressed) return IsChecked ? a.CheckedPressedTextColor : a.PressedTextColor;
                return IsChecked ? a.CheckedTextColor : a.TextColor;
            }
        }
        protected override Color ActualIconColor {
            get {
                Appearance a = ActualAppearance;
                if(!IsEnabled) return IsChecked ? a.CheckedDisabledIconColor : a.DisabledIconColor;
                if(IsPressed) return IsChecked ? a.CheckedPressedIconColor : a.PressedIconColor;
                return IsChecked ? a.CheckedIconColor : a.IconColor;
            }
        }

        /// <summary>
        /// Applies the resolved look of the current state (checked, pressed, disabled) to the
        /// text and the icon.
        /// </summary>
        void UpdateVisuals() {
            // Font size and icon size can change here, so the measure is invalidated to let layout
            // pick them up.
            UpdateTextView();
            // IconView can be null, for example when there is no icon, and then only the text is
            // updated.
            if(IconView != null) UpdateIconView(IconView);
            InvalidateMeasure();
        }
        protected override void UpdateTextView() {
            base.UpdateTextView();
            if(TextView == null) return;
            Appearance a = ActualAppearance;
            TextView.TextColor = ActualTextColor;
            TextView.FontSize = a.DefaultFontSize;
            TextView.FontAttributes = a.DefaultFontAttributes;
            // These assignments run on every update, so values set directly on TextView are
            // replaced at the next redraw.
            TextView.HorizontalTextAlignment = TextAlignment.Center;
        }
        protected override void UpdateIconView(DXImage icon) {
            base.UpdateIconView(icon);
            icon.WidthRequest = ActualAppearance.DefaultIconWidth;
            icon.HeightRequest = ActualAppearance.DefaultIconHeight;
        }
        protected override void OnPropertyChanged(string propertyName = null) {
            base.OnPropertyChanged(propertyName);
            // IsEnabled selects the disabled colours, so its changes redraw the button.
            if(propertyName == IsEnabledProperty.PropertyName) UpdateVisuals();
        }

        Thickness IPadding.Padding => ActualPadding;
        /// <summary>
        /// An explicit BorderColor wins in every state. Otherwise a checked button uses
        /// CheckedBorderColor or the checked default, and an unchecked one uses the plain default;
        /// pressed and disabled border defaults take no part here.
        /// </summary>
        Color IButtonStroke.StrokeColor => BorderColor ?? (IsChecked ? CheckedBorderColor ?? ActualAppearance.DefaultCheckedBorderColor : ActualAppearance.DefaultBorderColor);
        /// <summary>
        /// Only the left thickness and the top-left radius reach the platform stroke. The radius is
        /// truncated, so 8.7 becomes 8.
        /// </summary>
        double IButtonStroke.StrokeThickness => ActualBorderThickness.Left;
        int IButtonStroke.CornerRadius => (int)ActualCornerRadius.TopLeft;
        #endregion

        /// <summary>
        /// The defaults the button type computes from the theme, and the colours resolved from the
        /// button's own properties and those defaults. ("Width" in the padding names reads
        /// "With".)
        /// </summary>
        public new class Appearance : DXViewBaseCore.Appearance {
            public Appearance(DXButtonBase owner) : base(owner) {
            }
            /// <summary>
            /// The constructor takes only a DXButtonBase, so this cast holds for any Appearance
            /// built through it.
            /// </summary>
            protected new DXButtonBase Owner => (DXButtonBase)base.Owner;

            public Thickness DefaultBorderThickness { get; set; }
            public CornerRadius DefaultCornerRadius { get; set; }
            public double DefaultFontSize { get; set; }
            public FontAttributes DefaultFontAttributes { get; set; }
            public double DefaultIconWidth { get; set; }
            public double DefaultIconHeight { get; set; }
            public double DefaultIconIndent { get; set; }
            public Thickness DefaultPaddingContent { get; set; }
            public Thickness DefaultPaddingIcon { get; set; }
            public Thickness DefaultPaddingContentWithLeftIcon { get; set; }
            public Thickness DefaultPaddingContentWidthRightIcon { get; set; }
            public Thickness DefaultPaddingContentWidthTopIcon { get; set; }
            public Thickness DefaultPaddingContentWidthBottomIcon { get; set; }

            public Color DefaultPressedBackgroundColor { get; set; }
            public Color DefaultDisabledBackgroundColor { get; set; }
            public Color DefaultCheckedBackgroundColor { get; set; }
            public Color DefaultCheckedPressedBackgroundColor { get; set; }
            public Color DefaultCheckedDisabledBackgroundColor { get; set; }
            public Color DefaultBorderColor { get; set; }
            public Color DefaultPressedBorderColor { get; set; }
            public Color DefaultDisabledBorderColor { get; set; }
            public Color DefaultCheckedBorderColor { get; set; }
            public Color DefaultCheckedPressedBorderColor { get; set; }
            public Color DefaultCheckedDisabledBorderColor { get; set; }
            public Color DefaultTextColor { get; set; }
            public Color DefaultPressedTextColor { get; set; }
            public Color DefaultDisabledTextColor { get; set; }
            public Color DefaultCheckedTextColor { get; set; }
            public Color DefaultCheckedPressedTextColor { get; set; }
            public Color DefaultCheckedDisabledTextColor { get; set; }
            public Color DefaultIconColor { get; set; }
            public Color DefaultPressedIconColor { get; set; }
            public Color DefaultDisabledIconColor { get; set; }
            public Color DefaultCheckedIconColor { get; set; }
            public Color DefaultCheckedPressedIconColor { get; set; }
            public Color DefaultCheckedDisabledIconColor { get; set; }

            /// <summary>
            /// Each colour prefers the owner's property and falls back to the default when that
            /// property is null.
            /// </summary>
            public Color CheckedBackgroundColor => Owner.CheckedBackgroundColor ?? DefaultCheckedBackgroundColor;
            public Color TextColor => Owner.TextColor ?? DefaultTextColor;
            public Color PressedTextColor => Owner.PressedTextColor ?? DefaultPressedTextColor;
            public Color DisabledTextColor => Owner.DisabledTextColor ?? DefaultDisabledTextColor;
            public Color CheckedTextColor => Owner.CheckedTextColor ?? DefaultCheckedTextColor;
            public Color CheckedPressedTextColor => Owner.CheckedPressedTextColor ?? DefaultCheckedPressedTextColor;
            public Color CheckedDisabledTextColor => Owner.CheckedDisabledTextColor ?? DefaultCheckedDisabledTextColor;
            public Color IconColor => Owner.IconColor ?? DefaultIconColor;
            /// <summary>
            /// The pressed and disabled icon colours come from the defaults alone.
            /// </summary>
            public Color PressedIconColor => DefaultPressedIconColor;
            public Color DisabledIconColor => DefaultDisabledIconColor;
            public Color CheckedIconColor => Owner.CheckedIconColor ?? DefaultCheckedIconColor;
            public Color CheckedPressedIconColor => Owner.CheckedPressedIconColor ?? DefaultCheckedPressedIconColor;
            public Color CheckedDisabledIconColor => Owner.CheckedDisabledIconColor ?? DefaultCheckedDisabledIconColor;
        }
    }
}
