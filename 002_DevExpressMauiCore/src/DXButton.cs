/*
 * Themed button whose default look is chosen by ButtonType. UpdateAppearanceDefaultValues fills
 * the Default* values of ActualAppearance from the scheme of ThemeConnector.ActualTheme, using one
 * initializer per type. Each initializer first applies shared metrics (regular or tool-button). It
 * then sets background, border, text and icon colors for the normal, pressed and disabled states,
 * both unchecked and checked. Ripple follows UseRippleEffect when that is set, and otherwise is on
 * for every type except ToolButton.
 */
namespace DevExpress.Maui.Core {
    using DevExpress.Maui.Core.Internal;
    using Microsoft.Maui.Controls;
    using Microsoft.Maui.Graphics;

    public class DXButton : DXButtonBase {
        /// <summary>
        /// Defaults to Accent, and each change calls OnThemeChanged rather than writing the
        /// appearance directly.
        /// </summary>
        public static readonly BindableProperty ButtonTypeProperty = new BPRegistrar<DXButton>()
            .Create<DXButtonType>(nameof(ButtonType), DXButtonType.Accent, (x, ov, nv) => x.OnThemeChanged());
        public DXButtonType ButtonType {
            get { return (DXButtonType)GetValue(ButtonTypeProperty); }
            set { SetValue(ButtonTypeProperty, value); }
        }

        /// <summary>
        /// DXToggleButton overrides this with its type name.
        /// </summary>
        protected override string GlobalGroupScope => null;
        protected internal override bool ActualUseRippleEffect {
            get {
                // An explicit UseRippleEffect wins. With it null, a ToolButton gets false and an
                // Accent button gets true.
                if(UseRippleEffect != null) return (bool)UseRippleEffect;
                return ButtonType != DXButtonType.ToolButton;
            }
        }

        /// <summary>
        /// Picks one initializer by ButtonType, and every branch writes into the same
        /// ActualAppearance from the same theme.
        /// </summary>
        protected override void UpdateAppearanceDefaultValues() {
            if(ButtonType == DXButtonType.Accent) {
                InitAppearanceAccent(ActualAppearance, ThemeConnector.ActualTheme);
            } else if(ButtonType == DXButtonType.Outlined) {
                InitAppearanceOutlined(ActualAppearance, ThemeConnector.ActualTheme);
            } else if(ButtonType == DXButtonType.Filled) {
                InitAppearanceFilled(ActualAppearance, ThemeConnector.ActualTheme);
            } else if(ButtonType == DXButtonType.Text) {
                InitAppearanceText(ActualAppearance, ThemeConnector.ActualTheme);
            } else if(ButtonType == DXButtonType.ToolButton) {
                InitAppearanceToolButton(ActualAppearance, ThemeConnector.ActualTheme);
            } else {
                // Reached for any ButtonType value other than the five checked above.
                throw new System.NotImplementedException();
            }
        }

        /// <summary>
        /// Shared metrics for Accent, Outlined, Filled and Text: no border, corner radius 90, bold
        /// 14 text, and 18x18 icons set 8 from the text. Thickness(24, 10) means 24 left and right
        /// and 10 top and bottom. A left icon drops the left side to 16 and a right icon drops the
        /// right side to 16, while top or bottom icons use 10 on every side.
        /// </summary>
        static void InitRegularAppearance(DXButtonBase.Appearance appearance) {
            appearance.DefaultBorderThickness = new Thickness(0);
            appearance.DefaultCornerRadius = new CornerRadius(90);
            appearance.DefaultFontSize = 14;
            appearance.DefaultFontAttributes = FontAttributes.Bold;

            appearance.DefaultIconWidth = 18;
            appearance.DefaultIconHeight = 18;
            appearance.DefaultIconIndent = 8;

            appearance.DefaultPaddingContent = new Thickness(24, 10);
            appearance.DefaultPaddingIcon = new Thickness(24, 10);
            appearance.DefaultPaddingContentWithLeftIcon = new Thickness(16, 10,24,10);
            appearance.DefaultPaddingContentWidthRightIcon = new Thickness(24, 10,16,10);
            appearance.DefaultPaddingContentWidthTopIcon = new Thickness(10);
            appearance.DefaultPaddingContentWidthBottomIcon = new Thickness(10);
        }

        /// <summary>
        /// Tool-button metrics: corner radius 8 and 24x24 icons. Padding is 16 by 13 for text alone
        /// and 10 for an icon alone, and the same 16/10 padding applies whichever side a side icon
        /// sits on.
        /// </summary>
        static void InitToolButtonAppearance(DXButtonBase.Appearance appearance) {
            appearance.DefaultBorderThickness = new Thickness(0);
            appearance.DefaultCornerRadius = new CornerRadius(8);
            appearance.DefaultFontSize = 14;
            appearance.DefaultFontAttributes = FontAttributes.Bold;

            appearance.DefaultIconWidth = 24;
            appearance.DefaultIconHeight = 24;
            appearance.DefaultIconIndent = 8;

            appearance.DefaultPaddingContent = new Thickness(16, 13);
            appearance.DefaultPaddingIcon = new Thickness(10);
            appearance.DefaultPaddingContentWithLeftIcon = new Thickness(16, 10,16,10);
            appearance.DefaultPaddingContentWidthRightIcon = new Thickness(16, 10,16,10);
            appearance.DefaultPaddingContentWidthTopIcon = new Thickness(10);
            appearance.DefaultPaddingContentWidthBottomIcon = new Thickness(10);
        }

        /// <summary>
        /// Primary fill with OnPrimary text, switching to Tertiary and OnTertiary when checked.
        /// Pressed fills lay the matching On color, via OverrideAlpha(0.12), over the fill using
        /// Overlay. Later lines read TextColor and the other text properties of res, so they must
        /// stay below the assignments they read.
        /// </summary>
        static void InitAppearanceAccent(DXButtonBase.Appearance res, DevExpress.Maui.Core.Theme theme) {
            InitRegularAppearance(res);
            res.DefaultBackgroundColor = theme.Scheme.Primary;
            res.DefaultPressedBackgroundColor = theme.Scheme.Primary.Overlay(theme.Scheme.OnPrimary.OverrideAlpha(0.12));
            res.DefaultDisabledBackgroundColor = theme.Scheme.OnSurface.OverrideAlpha(0.12);

            res.DefaultCheckedBackgroundColor = theme.Scheme.Tertiary;
            res.DefaultCheckedPressedBackgroundColor = theme.Scheme.Tertiary.Overlay(theme.Scheme.OnTertiary.OverrideAlpha(0.12));
            res.DefaultCheckedDisabledBackgroundColor = theme.Scheme.OnTertiaryContainer.OverrideAlpha(0.16);

            res.DefaultTextColor = theme.Scheme.OnPrimary;
            // Pressed text takes the normal text color rather than a scheme color.
            res.DefaultPressedTextColor = res.TextColor;
            res.DefaultDisabledTextColor = theme.Scheme.OnSurface.OverrideAlpha(0.38);

            res.DefaultCheckedTextColor = theme.Scheme.OnTertiary;
            res.DefaultCheckedPressedTextColor = res.CheckedTextColor;
            // Checked-disabled text reuses the unchecked disabled text color.
            res.DefaultCheckedDisabledTextColor = res.DisabledTextColor;

            // Each icon color copies the text color of the same state.
            res.DefaultIconColor = res.TextColor;
            res.DefaultPressedIconColor = res.PressedTextColor;
            res.DefaultDisabledIconColor = res.DisabledTextColor;

            res.DefaultCheckedIconColor = res.CheckedTextColor;
            res.DefaultCheckedPressedIconColor = res.CheckedPressedTextColor;
            res.DefaultCheckedDisabledIconColor = res.CheckedDisabledTextColor;
        }
        static void InitAppearanceOutlined(DXButtonBase.Appearance res, DevExpress.Maui.Core.Theme theme) {
            InitRegularAppearance(res);
            // Must follow InitRegularAppearance, which writes thickness 0; placed above that call,
            // the border would be reset.
            res.DefaultBorderThickness = new Thickness(1);

            // Fills use OverrideAlpha(0) at rest and 0.12 when pressed, and the disabled fill
            // reuses the resting fill.
            res.DefaultBackgroundColor = theme.Scheme.Primary.OverrideAlpha(0);
            res.DefaultPressedBackgroundColor = theme.Scheme.Primary.OverrideAlpha(0.12);
            res.DefaultDisabledBackgroundColor = res.BackgroundColor;

            res.DefaultCheckedBackgroundColor = theme.Scheme.Tertiary.OverrideAlpha(0);
            res.DefaultCheckedPressedBackgroundColor = theme.Scheme.Tertiary.OverrideAlpha(0.12);
            res.DefaultCheckedDisabledBackgroundColor = res.CheckedBackgroundColor;

            // The border goes from Outline at rest to Primary when pressed; checked goes from
            // Outline to Tertiary.
            res.DefaultBorderColor = theme.Scheme.Outline;
            res.DefaultPressedBorderColor = theme.Scheme.Primary;
            res.DefaultDisabledBorderColor = theme.Scheme.OnSurface.OverrideAlpha(0.12);

            res.DefaultCheckedBorderColor = theme.Scheme.Outline;
            res.DefaultCheckedPressedBorderColor = theme.Scheme.Tertiary;
            res.DefaultCheckedDisabledBorderColor = theme.Scheme.OnTertiaryContainer.OverrideAlpha(0.12);

            res.DefaultTextColor = theme.Scheme.Primary;
            res.DefaultPressedTextColor = res.TextColor;
            res.DefaultDisabledTextColor = theme.Scheme.OnSurface.OverrideAlpha(0.38);

            res.DefaultCheckedTextColor = theme.Scheme.Tertiary;
            res.DefaultCheckedPressedTextColor = res.CheckedTextColor;
            // Unlike Accent, checked-disabled text is derived from Tertiary rather than copied
            // from DisabledTextColor.
            res.DefaultCheckedDisabledTextColor = theme.Scheme.Tertiary.OverrideAlpha(0.38);

            res.DefaultIconColor = res.TextColor;
            res.DefaultPressedIconColor = res.PressedTextColor;
            res.DefaultDisabledIconColor = res.DisabledTextColor;

            res.DefaultCheckedIconColor = res.CheckedTextColor;
            res.DefaultCheckedPressedIconColor = res.CheckedPressedTextColor;
            res.DefaultCheckedDisabledIconColor = res.CheckedDisabledTextColor;
        }

        /// <summary>
        /// Same pattern as Accent but on the container roles: SecondaryContainer with
        /// OnSecondaryContainer text, and TertiaryContainer with OnTertiaryContainer when checked.
        /// </summary>
        static void InitAppearanceFilled(DXButtonBase.Appearance res, DevExpress.Maui.Core.Theme theme) {
            InitRegularAppearance(res);
            res.DefaultBackgroundColor = theme.Scheme.SecondaryContainer;
            res.DefaultPressedBackgroundColor = theme.Scheme.SecondaryContainer.Overlay(theme.Scheme.OnSecondaryContainer.OverrideAlpha(0.12));
            res.DefaultDisabledBackgroundColor = theme.Scheme.OnSurface.OverrideAlpha(0.12);

            res.DefaultCheckedBackgroundColor = theme.Scheme.TertiaryContainer;
            res.DefaultCheckedPressedBackgroundColor = theme.Scheme.TertiaryContainer.Overlay(theme.Scheme.OnTertiaryContainer.OverrideAlpha(0.12));
            res.DefaultCheckedDisabledBackgroundColor = theme.Scheme.OnTertiaryContainer.OverrideAlpha(0.16);

            res.DefaultTextColor = theme.Scheme.OnSecondaryContainer;
            res.DefaultPressedTextColor = res.TextColor;
            res.DefaultDisabledTextColor = theme.Scheme.OnSurface.OverrideAlpha(0.38);

            res.DefaultCheckedTextColor = theme.Scheme.OnTertiaryContainer;
            // Set from the scheme directly instead of reading CheckedTextColor as Accent and
            // Outlined do.
            res.DefaultCheckedPressedTextColor = theme.Scheme.OnTertiaryContainer;
            res.DefaultCheckedDisabledTextColor = theme.Scheme.OnTertiaryContainer.OverrideAlpha(0.38);

            res.DefaultIconColor = res.TextColor;
            res.DefaultPressedIconColor = res.PressedTextColor;
            res.DefaultDisabledIconColor = res.DisabledTextColor;

            res.DefaultCheckedIconColor = res.CheckedTextColor;
            res.DefaultCheckedPressedIconColor = res.CheckedPressedTextColor;
            res.DefaultCheckedDisabledIconColor = res.CheckedDisabledTextColor;
        }

        /// <summary>
        /// Same fills and text colors as Outlined, but no border colors are set and the thickness
        /// stays at the regular 0.
        /// </summary>
        static void InitAppearanceText(DXButtonBase.Appearance res, DevExpress.Maui.Core.Theme theme) {
            InitRegularAppearance(res);
            res.DefaultBackgroundColor = theme.Scheme.Primary.OverrideAlpha(0);
            res.DefaultPressedBackgroundColor = theme.Scheme.Primary.OverrideAlpha(0.12);
            res.DefaultDisabledBackgroundColor = res.BackgroundColor;

            res.DefaultCheckedBackgroundColor = theme.Scheme.Tertiary.OverrideAlpha(0);
            res.DefaultCheckedPressedBackgroundColor = theme.Scheme.Tertiary.OverrideAlpha(0.12);
            res.DefaultCheckedDisabledBackgroundColor = res.CheckedBackgroundColor;

            res.DefaultTextColor = theme.Scheme.Primary;
            res.DefaultPressedTextColor = res.TextColor;
            res.DefaultDisabledTextColor = theme.Scheme.OnSurface.OverrideAlpha(0.38);

            res.DefaultCheckedTextColor = theme.Scheme.Tertiary;
            res.DefaultCheckedPressedTextColor = theme.Scheme.Tertiary;
            res.DefaultCheckedDisabledTextColor = theme.Scheme.OnTertiaryContainer.OverrideAlpha(0.38);

            res.DefaultIconColor = res.TextColor;
            res.DefaultPressedIconColor = res.PressedTextColor;
            res.DefaultDisabledIconColor = res.DisabledTextColor;

            res.DefaultCheckedIconColor = res.CheckedTextColor;
            res.DefaultCheckedPressedIconColor = res.CheckedPressedTextColor;
            res.DefaultCheckedDisabledIconColor = res.CheckedDisabledTextColor;
        }

        /// <summary>
        /// Uses the tool-button metrics. Unchecked is an OnSurface tint, alpha 0 at rest and 0.12
        /// when pressed, with OnSurfaceVariant text. Checked switches to a Primary fill with
        /// OnPrimary text, the colors Accent uses when unchecked.
        /// </summary>
        static void InitAppearanceToolButton(DXButtonBase.Appearance res, DevExpress.Maui.Core.Theme theme) {
            InitToolButtonAppearance(res);
            res.DefaultBackgroundColor = theme.Scheme.OnSurface.OverrideAlpha(0);
            res.DefaultPressedBackgroundColor = theme.Scheme.OnSurface.OverrideAlpha(0.12);
            res.DefaultDisabledBackgroundColor = res.BackgroundColor;

            res.DefaultCheckedBackgroundColor = theme.Scheme.Primary;
            res.DefaultCheckedPressedBackgroundColor = theme.Scheme.Primary.Overlay(theme.Scheme.OnPrimary.OverrideAlpha(0.12));
            res.DefaultCheckedDisabledBackgroundColor = theme.Scheme.OnSurface.OverrideAlpha(0.12);

            res.DefaultTextColor = theme.Scheme.OnSurfaceVariant;
            res.DefaultPressedTextColor = theme.Scheme.OnSurfaceVariant;
            res.DefaultDisabledTextColor = theme.Scheme.OnSurfaceVariant.OverrideAlpha(0.38);

            res.DefaultCheckedTextColor = theme.Scheme.OnPrimary;
            res.DefaultCheckedPressedTextColor = theme.Scheme.OnPrimary;
            res.DefaultCheckedDisabledTextColor = theme.Scheme.OnSurface.OverrideAlpha(0.38);

            res.DefaultIconColor = res.TextColor;
            res.DefaultPressedIconColor = res.PressedTextColor;
            res.DefaultDisabledIconColor = res.DisabledTextColor;

            res.DefaultCheckedIconColor = res.CheckedTextColor;
            res.DefaultCheckedPressedIconColor = res.CheckedPressedTextColor;
            res.DefaultCheckedDisabledIconColor = res.CheckedDisabledTextColor;
        }
    }
}
