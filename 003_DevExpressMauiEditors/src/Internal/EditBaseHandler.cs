/*
 * Connects a cross-platform editor element to its Android native editor view. It copies each
 * visual and behavioral property from the element's resolved appearance onto the native view, and
 * it routes native focus, gesture, icon-click and keyboard-action callbacks back to the element.
 * ConnectHandler attaches listeners and events, then pushes every property once through UpdateAll
 * while native rendering is suspended. After that, UpdateValue applies single property changes by
 * name, and icon or icon-handler events raised by the controller trigger the matching icon update.
 * Most updaters return early once the native view is disposed, and those that can change the
 * editor's size notify the element so layout is measured again.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using DevExpress.Android.Editors;
using DevExpress.Maui.Controls;
using DevExpress.Maui.Controls.Android.Internal;
using DevExpress.Maui.Core.Android.Internal;
using DevExpress.Maui.Core.Internal;
using DevExpress.Maui.Editors.Android.Internal;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Handlers;

namespace DevExpress.Maui.Editors.Internal {
    /// <summary>
    /// Generic over the element type and the native editor type, so handlers for concrete editors
    /// can share this property plumbing; PlatformView is always the native editor and VirtualView
    /// the element.
    /// </summary>
    public abstract class EditBaseHandler<TVirtualView, TNativeView> : DXViewHandler<TVirtualView, TNativeView>
        where TVirtualView : EditBase
        where TNativeView : DevExpress.Android.Editors.EditBase {
        /// <summary>
        /// Chained to DXViewMapper, so every entry there still applies. BackgroundColor and
        /// Background are mapped to a no-op, which replaces the parent's mapping for those keys;
        /// the box fill is applied by UpdateBoxBackgroundColor instead.
        /// </summary>
        private static readonly PropertyMapper<EditBase, EditBaseHandler<TVirtualView, TNativeView>> EditBaseMapper =
            new PropertyMapper<EditBase, EditBaseHandler<TVirtualView, TNativeView>>(DXViewMapper) {
                [nameof(VisualElement.BackgroundColor)] = MapBackgroundColor,
                [nameof(IView.Background)] = MapBackgroundColor,
            };
        /// <summary>
        /// Built once in Setup around the controller's send methods, then attached or detached by
        /// the Update*ClickListener methods, so the same listener objects are reused on every
        /// handler change.
        /// </summary>
        IconClickedListener startIconClickedListener;
        IconClickedListener endIconClickedListener;
        IconClickedListener errorIconClickedListener;
        IconClickedListener clearIconClickedListener;
        /// <summary>
        /// Recreated on each connect with weak references to the element and the native context, so
        /// the native box-margin callback does not keep either of them alive.
        /// </summary>
        BoxModeChangedListener boxModeChangedListener;
        /// <summary>
        /// Window soft-input mode captured when an editor inside a Cell gains focus and restored
        /// when it loses focus; it is only written when RequiresInputModeChange is true.
        /// </summary>
        SoftInput startingInputMode;
        /// <summary>
        /// The default font sizes cache the native view's own sizes in pixels. A value of zero
        /// means nothing has been captured yet, and ConnectHandler resets them to zero so a newly
        /// connected native view supplies its own defaults.
        /// </summary>
        float defaultFontTextSize;
        global::Android.Graphics.Typeface defaultTextTypeface;
        float defaultLabelFontTextSize;
        float defaultBottomFontTextSize;
        global::Android.Graphics.Typeface defaultBottomTextTypeface;
        /// <summary>
        /// True only while ConnectHandler runs its initial pass, so derived handlers can tell
        /// connect-time updates apart from later property changes.
        /// </summary>
        protected bool isHandlerConnecting;
        static void MapBackgroundColor(EditBaseHandler<TVirtualView, TNativeView> arg1, EditBase arg2) { }
        /// <summary>
        /// Casts VirtualView on every access, so the element must implement IEditController or this
        /// throws; derived handlers may override it.
        /// </summary>
        internal virtual IEditController Controller => (IEditController)VirtualView;
        protected EditBaseActualAppearance ActualAppearance => VirtualView.ActualAppearance;
        /// <summary>
        /// Keyboard action used when ReturnType is Default; derived handlers can override it to
        /// show a different action key.
        /// </summary>
        protected virtual ImeAction DefaultImeOptions => ImeAction.Done;
        /// <summary>
        /// When true, HandlePlatformFocusChange switches the window to resize mode while an editor
        /// nested under a Cell has focus.
        /// </summary>
        protected virtual bool RequiresInputModeChange => false;
        protected EditBaseHandler() : base(EditBaseMapper) { }
        /// <summary>
        /// Runs base setup, then creates the four icon click listeners that the click-listener
        /// updaters later hand to the native view.
        /// </summary>
        protected override void Setup() {
            base.Setup();
            // Turning clipping off lets native content draw outside the view's bounds and outside
            // its padding area.
            PlatformView.SetClipChildren(false);
            PlatformView.SetClipToPadding(false);
            startIconClickedListener = new IconClickedListener(Controller.SendStartIconClicked);
            endIconClickedListener = new IconClickedListener(Controller.SendEndIconClicked);
            errorIconClickedListener = new IconClickedListener(Controller.SendErrorIconClicked);
            clearIconClickedListener = new IconClickedListener(Controller.SendClearIconClicked);
        }
        /// <summary>
        /// Attaches the native listeners first, clears the font caches, subscribes to icon-handler
        /// changes, pushes all properties, and only then subscribes to icon property changes. The
        /// ordering keeps the initial icon loads from running twice and ensures the display text is
        /// read back after every property is already in place.
        /// </summary>
        protected override void ConnectHandler(TNativeView nativeView) {
            base.ConnectHandler(nativeView);
            isHandlerConnecting = true;
            PlatformView.OnEditActionListener = new OnEditActionListener(this);
            PlatformView.ContainsFocusChangeListener = new OnFocusChangeListener(this);
            PlatformView.EditorGestureListener = new EditorGestureListener(this);
            // Resetting to zero makes the font updaters capture fresh defaults from this native
            // view instead of reusing sizes from a previously connected one.
            defaultFontTextSize = default;
            defaultBottomFontTextSize = default;
            defaultLabelFontTextSize = default;
            Controller.IconClickedHandlerChanged += IconClickedHandlerChanged;
            boxModeChangedListener = new BoxModeChangedListener(new WeakReference<EditBase>(VirtualView),
                new WeakReference<global::Android.Content.Context>(PlatformView.Context));
            PlatformView.SetOnBoxMarginChangedListener(boxModeChangedListener);
            // Suspending rendering around UpdateAll lets the many native property sets apply as
            // one batch instead of redrawing after each one.
            PlatformView.SuspendRender();
            UpdateAll();
            PlatformView.ResumeRender();
            // Subscribed only after UpdateAll has already requested every icon, so the first icon
            // load is not started a second time.
            Controller.IconPropertyChanged += OnIconPropertyChanged;
            // Copies the native view's display text back into the element's read-only DisplayText
            // once all properties have been applied.
            SetDisplayTextFromNative();
            // Gives the element a layout wrapper around the native editor; DisconnectHandler sets
            // it back to null.
            VirtualView.EditorLayoutWrapper = new NativeEditorLayoutWrapper(nativeView);
            isHandlerConnecting = false;
        }
        /// <summary>
        /// Reverses ConnectHandler: it removes the controller event handlers so the controller no
        /// longer reaches this handler, clears the native listeners, and disposes the native
        /// listener objects.
        /// </summary>
        protected override void DisconnectHandler(TNativeView nativeView) {
            base.DisconnectHandler(nativeView);
            VirtualView.EditorLayoutWrapper = null;
            Controller.IconClickedHandlerChanged -= IconClickedHandlerChanged;
            Controller.IconPropertyChanged -= OnIconPropertyChanged;
            PlatformView.ContainsFocusChangeListener = null;
            PlatformView.EditorGestureListener = null;
            PlatformView.OnEditActionListener = null;
            startIconClickedListener.Dispose();
            endIconClickedListener.Dispose();
            errorIconClickedListener.Dispose();
            boxModeChangedListener?.Dispose();
            clearIconClickedListener?.Dispose();
        }
        /// <summary>
        /// Called by the native focus listener. It optionally adjusts the window's soft-input mode
        /// for editors inside Cells, then writes the focus state to the element's IsFocused and
        /// lets the hide-soft-input manager react to the change.
        /// </summary>
        protected virtual void HandlePlatformFocusChange(bool hasFocus) {
            if(RequiresInputModeChange) {
                var isInPopup = false;
                // Climbs the element's parent chain until it reaches a Page or the top; finding
                // any Cell on the way sets the flag. Example: Entry → Grid → ViewCell → ListView →
                // Page stops at ViewCell with the flag set.
                for(var parent = VirtualView.RealParent; parent is not Page && parent != null; parent = parent.RealParent) {
                    if(parent is Cell) {
                        isInPopup = true;
                        break;
                    }
                }
                if(isInPopup) {
                    var currentWindow = ((global::Android.App.Activity)Context.GetActivity()).Window;
                    if(hasFocus) {
                        // The current mode is saved before switching to AdjustResize so that
                        // losing focus can restore exactly what the window had before.
                        startingInputMode = currentWindow.Attributes.SoftInputMode;
                        currentWindow.SetSoftInputMode(SoftInput.AdjustResize);
                    }
                    else {
                        currentWindow.SetSoftInputMode(startingInputMode);
                    }
                }
            }
            // IsFocused is read-only on the element, so it is set through its property key as if a
            // renderer had set it; this runs whether or not the window mode changed.
            MauiReflection.IElementController.SetValueFromRenderer((IElementController)Controller, VisualElement.IsFocusedPropertyKey, hasFocus);
            MauiReflection.HideSoftInputOnTappedChangedManager.UpdateFocusForView(Services, VirtualView);
        }
        /// <summary>
        /// Gesture callbacks from the native editor forward to the element's tap events and return
        /// its result as the native "handled" flag.
        /// </summary>
        private bool OnTap() => VirtualView.RaiseTap();
        private bool OnDoubleTap() => VirtualView.RaiseDoubleTap();
        private bool OnLongPress() => VirtualView.RaiseLongPress();
        /// <summary>
        /// Skips the work when the native view is gone; on theme-driven updates it suspends
        /// rendering, and AfterInvalidateView resumes it, so the two calls must run as a pair.
        /// </summary>
        protected override void BeforeInvalidateView() {
            if(PlatformView.IsDisposed()) {
                return;
            }
            base.BeforeInvalidateView();
            if(IsUpdateOnThemeChanged) {
                PlatformView.SuspendRender();
            }
        }
        protected override void AfterInvalidateView() {
            if(PlatformView.IsDisposed()) {
                return;
            }
            base.AfterInvalidateView();
            if(IsUpdateOnThemeChanged) {
                PlatformView.ResumeRender();
            }
        }
        /// <summary>
        /// Combines the horizontal and vertical alignment into one gravity value and picks the
        /// ellipsis side from the horizontal alignment. Example: End alignment truncates at the
        /// start, so the tail of long text stays visible; Start and Center both truncate at the
        /// end. Any other value keeps the current setting.
        /// </summary>
        void UpdateTextGravity() {
            if(PlatformView.IsDisposed()) {
                return;
            }
            PlatformView.TextGravity = ActualAppearance.TextHorizontalAlignment.ToHorizontalGravityFlag() |
                ActualAppearance.TextVerticalAlignment.ToVerticalGravityFlag();
            PlatformView.Ellipsize = ActualAppearance.TextHorizontalAlignment switch {
                Microsoft.Maui.TextAlignment.Start => global::Android.Text.TextUtils.TruncateAt.End,
                Microsoft.Maui.TextAlignment.Center => global::Android.Text.TextUtils.TruncateAt.End,
                Microsoft.Maui.TextAlignment.End => global::Android.Text.TextUtils.TruncateAt.Start,
                _ => PlatformView.Ellipsize
            };
        }
        /// <summary>
        /// Reads the text the native editor currently shows and stores it in the element's
        /// DisplayText through its read-only key.
        /// </summary>
        protected void SetDisplayTextFromNative() {
            if(PlatformView.IsDisposed()) {
                return;
            }
            MauiReflection.IElementController.SetValueFromRenderer((IElementController)Controller, EditBase.DisplayTextPropertyKey, PlatformView.DisplayText);
        }
        protected virtual void UpdateIconsColors() {
            UpdateErrorIconColor();
            UpdateClearIconColor();
            UpdateStartIconColor();
            UpdateEndIconColor();
        }
        /// <summary>
        /// Applies the same disabled color to the error, clear, start and end icons.
        /// </summary>
        protected virtual void UpdateDisabledIconsColor() {
            if(PlatformView.IsDisposed()) {
                return;
            }
            PlatformView.DisabledErrorIconColor = (int)ActualAppearance.DisabledIconColor.ToAndroidIconColorDX();
            PlatformView.DisabledClearIconColor = (int)ActualAppearance.DisabledIconColor.ToAndroidIconColorDX();
            PlatformView.DisabledStartIconColor = (int)ActualAppearance.DisabledIconColor.ToAndroidIconColorDX();
            PlatformView.DisabledEndIconColor = (int)ActualAppearance.DisabledIconColor.ToAndroidIconColorDX();
        }
        /// <summary>
        /// Converts the image source to a drawable off the caller's flow through ImageConverter,
        /// using the element's dispatcher; the callback receives the drawable, and this method
        /// returns before conversion ends.
        /// </summary>
        protected void UpdateIconCore(ImageSource icon, Action<Drawable> assignDrawableAction) {
            if(PlatformView == null || PlatformView.IsDisposed()) {
                return;
            }
            ImageConverter.SetPlatformImageAsync(VirtualView.Dispatcher, icon, assignDrawableAction).ConfigureAwait(false);
        }
        /// <summary>
        /// Converts two image sources together and calls the callback once with both drawables. If
        /// both conversions finished synchronously, the callback runs immediately on the caller's
        /// thread; otherwise it runs later on the element's dispatcher.
        /// </summary>
        protected void UpdateIconCore(ImageSource icon1, ImageSource icon2, Action<Drawable, Drawable> assignDrawableAction) {
            if(PlatformView == null || PlatformView.IsDisposed()) {
                return;
            }
            Task<Drawable> task1 = icon1.ToPlatformImageAsync(), task2 = icon2.ToPlatformImageAsync();
            if(task1.IsCompleted && task2.IsCompleted) {
                assignDrawableAction(task1.Result, task2.Result);
            } else {
                Task.Factory.ContinueWhenAll(new Task<Drawable>[] { task1, task2 }, (tasks) => {
                    VirtualView.Dispatcher.Dispatch(() => {
                        // By the time the conversions finish the native view may have been
                        // released, so a zero handle skips the assignment.
                        if(PlatformView != null && PlatformView.Handle != IntPtr.Zero) {
                        assignDrawableAction(tasks[0].Result, tasks[1].Result);
                    }
                    });
                }).ConfigureAwait(false);
            }
        }
        /// <summary>
        /// Icon colors go through ToAndroidIconColorDX rather than the plain ToAndroidColor used
        /// for text and box colors.
        /// </summary>
        void UpdateErrorIconColor() {
            if(PlatformView.IsDisposed()) {
                return;
            }
            PlatformView.ErrorIconColor = (int)ActualAppearance.ErrorIconColor.ToAndroidIconColorDX();
        }
        void UpdateClearIconColor() {
            if(PlatformView.IsDisposed()) {
                return;
            }
            PlatformView.ClearIconColor = (int)ActualAppearance.ClearIconColor.ToAndroidIconColorDX();
        }
        void UpdateStartIconColor() {
            if(PlatformView.IsDisposed()) {
                return;
            }
            PlatformView.StartIconColor = (int)ActualAppearance.StartIconColor.ToAndroidIconColorDX();
        }
        void UpdateEndIconColor() {
            if(PlatformView.IsDisposed()) {
                return;
            }
            PlatformView.EndIconColor = (int)ActualAppearance.EndIconColor.ToAndroidIconColorDX();
        }
        /// <summary>
        /// Box height is given in device-independent pixels; after setting it the element is told
        /// its platform size changed so layout is measured again.
        /// </summary>
        void UpdateBoxHeight() {
            if(PlatformView.IsDisposed()) {
                return;
            }
            PlatformView.SetBoxHeight((float)VirtualView.BoxHeight, global::Android.Util.ComplexUnitType.Dip);
            MauiReflection.VisualElement.PlatformSizeChanged(VirtualView);
        }
        void UpdateIsLabelFloating() {
            if(PlatformView.IsDisposed()) {
                return;
            }
            PlatformView.LabelFloating = VirtualView.IsLabelFloating;
        }
        /// <summary>
        /// Label font is built from the text font attributes and family with the label's own size.
        /// When the font is default and nothing is cached, the native defaults are left untouched.
        /// Otherwise the native label size is cached in pixels on first use. Reverting to the
        /// default reuses the typeface cached by UpdateTextFont, which is why UpdateAll runs that
        /// first.
        /// </summary>
        void UpdateLabelFont() {
            if(PlatformView.IsDisposed()) {
                return;
            }
            var font = FontBuilder.CreateFont(VirtualView.TextFontAttributes, VirtualView.TextFontFamily, ActualAppearance.LabelFontSize);
            if(font == Font.Default && defaultLabelFontTextSize == 0) {
                return;
            }
            if(defaultLabelFontTextSize == 0) {
                defaultLabelFontTextSize = PlatformView.LabelTextSize;
            }
            // Example: the native label starts at 36 px and the element sets 12. The first call
            // caches 36 and applies 12 sp; a later reset to default reapplies 36 px.
            if(font == Font.Default) {
                PlatformView.LabelTypeface = defaultTextTypeface;
                PlatformView.SetLabelTextSize(global::Android.Util.ComplexUnitType.Px, defaultLabelFontTextSize);
            } else {
                PlatformView.LabelTypeface = font.ConvertToTypeface(VirtualView);
                PlatformView.SetLabelTextSize(global::Android.Util.ComplexUnitType.Sp, font.GetSize());
            }
        }
        void UpdateCharacterCasing() {
            if(PlatformView.IsDisposed()) {
                return;
            }
            PlatformView.CharacterCasing = VirtualView.CharacterCasing.ToAndroid();
        }
        void UpdateReadOnly() {
            if(PlatformView.IsDisposed()) {
                return;
            }
            PlatformView.ReadOnly = VirtualView.IsReadOnly;
        }
        /// <summary>
        /// Same caching scheme as UpdateTextFont but for the bottom text line, here caching both
        /// the native typeface and the pixel size; the element is notified afterwards because the
        /// bottom line height can change.
        /// </summary>
        void UpdateBottomFont() {
            if(PlatformView.IsDisposed()) {
                return;
            }
            var font = FontBuilder.CreateFont(VirtualView.BottomTextFontAttributes, VirtualView.BottomTextFontFamily, ActualAppearance.BottomTextFontSize);
            if(font == Font.Default && defaultBottomFontTextSize == 0) {
                return;
            }
            if(defaultBottomFontTextSize == 0) {
                defaultBottomTextTypeface = PlatformView.BottomTextTypeface;
                defaultBottomFontTextSize = PlatformView.BottomTextSize;
            }
            if(font == Font.Default) {
                PlatformView.BottomTextTypeface = defaultBottomTextTypeface;
                PlatformView.SetBottomTextSize(global::Android.Util.ComplexUnitType.Px, defaultBottomFontTextSize);
            } else {
                PlatformView.BottomTextTypeface = font.ConvertToTypeface(VirtualView);
                PlatformView.SetBottomTextSize(global::Android.Util.ComplexUnitType.Sp, font.GetSize());
            }
            MauiReflection.VisualElement.PlatformSizeChanged(VirtualView);
        }
        /// <summary>
        /// Caches the native typeface and pixel size the first time a non-default font is applied.
        /// A later return to Font.Default restores them exactly. Example: the native size is 42 px
        /// and the element sets TextFontSize 18, so the cache becomes 42 and 18 sp is applied;
        /// resetting later reapplies 42 px. Custom sizes are set in sp and cached defaults in px,
        /// matching the units each value was captured in.
        /// </summary>
        void UpdateTextFont() {
            if(PlatformView.IsDisposed()) {
                return;
            }
            var font = FontBuilder.CreateFont(VirtualView.TextFontAttributes, VirtualView.TextFontFamily, ActualAppearance.TextFontSize);
            if(font == Font.Default && defaultFontTextSize == 0) {
                return;
            }
            if(defaultFontTextSize == 0) {
                defaultTextTypeface = PlatformView.TextTypeface;
                defaultFontTextSize = PlatformView.TextSize;
            }
            if(font == Font.Default) {
                PlatformView.TextTypeface = defaultTextTypeface;
                PlatformView.SetTextSize(global::Android.Util.ComplexUnitType.Px, defaultFontTextSize);
            } else {
                PlatformView.TextTypeface = font.ConvertToTypeface(VirtualView);
                PlatformView.SetTextSize(global::Android.Util.ComplexUnitType.Sp, font.GetSize());
            }
            MauiReflection.VisualElement.PlatformSizeChanged(VirtualView);
        }
        void UpdateEndIconVisibility() {
            if(PlatformView.IsDisposed()) {
                return;
            }
            PlatformView.EndIconVisible = VirtualView.IsEndIconVisible;
            MauiReflection.VisualElement.PlatformSizeChanged(VirtualView);
        }
        void UpdateStartIconVisibility() {
            if(PlatformView.IsDisposed()) {
                return;
            }
            PlatformView.StartIconVisible = VirtualView.IsStartIconVisible;
            MauiReflection.VisualElement.PlatformSizeChanged(VirtualView);
        }
        void UpdateErrorIconVisibility() {
            if(PlatformView.IsDisposed()) {
                return;
            }
            PlatformView.ErrorIconVisible = VirtualView.IsErrorIconVisible;
            MauiReflection.VisualElement.PlatformSizeChanged(VirtualView);
        }
        void UpdateReserveBottomTextLine() {
            if(PlatformView.IsDisposed()) {
                return;
            }
            PlatformView.ReserveBottomTextLine = VirtualView.ReserveBottomTextLine;
            MauiReflection.VisualElement.PlatformSizeChanged(VirtualView);
        }
        /// <summary>
        /// Each axis fills the parent when its layout option is Fill or when an explicit size
        /// request is positive, and wraps content otherwise. Example: HorizontalOptions Start with
        /// WidthRequest 200 gives MatchParent width; Start with the default request of -1 gives
        /// WrapContent. Existing layout parameters are edited in place, and new ones are created
        /// only when none exist.
        /// </summary>
        void UpdateLayoutParams() {
            if(PlatformView.IsDisposed()) {
                return;
            }
            var width = ActualAppearance.HorizontalOptions.Alignment == LayoutAlignment.Fill || VirtualView.WidthRequest > 0 ? ViewGroup.LayoutParams.MatchParent : ViewGroup.LayoutParams.WrapContent;
            var height = ActualAppearance.VerticalOptions.Alignment == LayoutAlignment.Fill || VirtualView.HeightRequest > 0 ? ViewGroup.LayoutParams.MatchParent : ViewGroup.LayoutParams.WrapContent;
            if(PlatformView.LayoutParameters == null) {
                PlatformView.LayoutParameters = new ViewGroup.LayoutParams(width, height);
            } else {
                PlatformView.LayoutParameters.Width = width;
                PlatformView.LayoutParameters.Height = height;
            }
            MauiReflection.VisualElement.PlatformSizeChanged(VirtualView);
        }
        void UpdateAllowAnimation() {
            if(PlatformView.IsDisposed()) {
                return;
            }
            PlatformView.AllowAnimations = VirtualView.AllowAnimation;
        }
        void UpdateLabelText() {
            if(PlatformView.IsDisposed()) {
                return;
            }
            PlatformView.LabelText = VirtualView.LabelText;
        }
        void UpdatePlaceholderText() {
            if(PlatformView.IsDisposed()) {
                return;
            }
            PlatformView.Placeholder = VirtualView.PlaceholderText;
            MauiReflection.VisualElement.PlatformSizeChanged(VirtualView);
        }
        void UpdateHelpText() {
            if(PlatformView.IsDisposed()) {
                return;
            }
            PlatformView.HelpText = VirtualView.HelpText;
            MauiReflection.VisualElement.PlatformSizeChanged(VirtualView);
        }
        void UpdateErrorText() {
            if(PlatformView.IsDisposed()) {
                return;
            }
            PlatformView.ErrorText = VirtualView.ErrorText;
            MauiReflection.VisualElement.PlatformSizeChanged(VirtualView);
        }
        void UpdateClearIconVisibility() {
            if(PlatformView.IsDisposed()) {
                return;
            }
            PlatformView.ClearIconVisibility = ActualAppearance.ClearIconVisibility.ToAndroid();
            MauiReflection.VisualElement.PlatformSizeChanged(VirtualView);
        }
        void UpdateHasError() {
            if(PlatformView.IsDisposed()) {
                return;
            }
            PlatformView.HasError = VirtualView.HasError;
            MauiReflection.VisualElement.PlatformSizeChanged(VirtualView);
        }
        void UpdateMinBoxHeight() {
            if(PlatformView.IsDisposed()) {
                return;
            }
            PlatformView.SetMinBoxHeight((float)ActualAppearance.BoxMinHeight, global::Android.Util.ComplexUnitType.Dip);
            MauiReflection.VisualElement.PlatformSizeChanged(VirtualView);
        }
        void UpdateMinBoxWidth() {
            if(PlatformView.IsDisposed()) {
                return;
            }
            PlatformView.SetMinBoxWidth((float)VirtualView.BoxMinWidth, global::Android.Util.ComplexUnitType.Dip);
            MauiReflection.VisualElement.PlatformSizeChanged(VirtualView);
        }
        /// <summary>
        /// Switches between outlined and filled boxes inside a render suspension, then reapplies
        /// the padding, fill, disabled fill and disabled border thickness so they are set again
        /// under the new mode.
        /// </summary>
        void UpdateBoxMode() {
            if(PlatformView.IsDisposed()) {
                return;
            }
            PlatformView.SuspendRender();
            // Only Outlined and Filled are mapped; any other value throws
            // InvalidEnumArgumentException.
            PlatformView.BorderMode = VirtualView.BoxMode switch {
                BoxMode.Outlined => DXBorderMode.Outlined,
                BoxMode.Filled => DXBorderMode.Filled,
                _ => throw new InvalidEnumArgumentException()
            };
            UpdateBoxPadding();
            UpdateBoxBackgroundColor();
            UpdateDisabledBoxBackgroundColor();
            UpdateDisabledBorderThickness();
            PlatformView.ResumeRender();
            MauiReflection.VisualElement.PlatformSizeChanged(VirtualView);
        }
        void UpdateCornerMode() {
            if(PlatformView.IsDisposed()) {
                return;
            }
            PlatformView.CornerMode = VirtualView.CornerMode.ToAndroid();
        }
        /// <summary>
        /// Each of the four corners is set separately from the resolved CornerRadius, in
        /// device-independent pixels.
        /// </summary>
        void UpdateCornerRadius() {
            if(PlatformView.IsDisposed()) {
                return;
            }
            var radius = ActualAppearance.CornerRadius;
            PlatformView.SetTopLeftCornerRadius((float)radius.TopLeft, global::Android.Util.ComplexUnitType.Dip);
            PlatformView.SetTopRightCornerRadius((float)radius.TopRight, global::Android.Util.ComplexUnitType.Dip);
            PlatformView.SetBottomLeftCornerRadius((float)radius.BottomLeft, global::Android.Util.ComplexUnitType.Dip);
            PlatformView.SetBottomRightCornerRadius((float)radius.BottomRight, global::Android.Util.ComplexUnitType.Dip);
        }
        void UpdateBoxBackgroundColor() {
            if(PlatformView.IsDisposed()) {
                return;
            }
            PlatformView.BoxBackgroundColor = (int)ActualAppearance.BackgroundColor.ToAndroidColor();
        }
        void UpdateTextColor() {
            if(PlatformView.IsDisposed()) {
                return;
            }
            PlatformView.TextColor = (int)ActualAppearance.TextColor.ToAndroidColor();
        }
        void UpdateLabelColor() {
            if(PlatformView.IsDisposed()) {
                return;
            }
            PlatformView.LabelColor = (int)ActualAppearance.LabelColor.ToAndroidColor();
        }
        void UpdatePlaceholderColor() {
            if(PlatformView.IsDisposed()) {
                return;
            }
            PlatformView.PlaceholderColor = (int)ActualAppearance.PlaceholderColor.ToAndroidColor();
        }
        void UpdateHelpTextColor() {
            if(PlatformView.IsDisposed()) {
                return;
            }
            PlatformView.HelpTextColor = (int)ActualAppearance.HelpTextColor.ToAndroidColor();
        }
        void UpdateErrorColor() {
            if(PlatformView.IsDisposed()) {
                return;
            }
            PlatformView.ErrorColor = (int)ActualAppearance.ErrorColor.ToAndroidColor();
        }
        void UpdateBorderColor() {
            if(PlatformView.IsDisposed()) {
                return;
            }
            PlatformView.BorderColor = (int)ActualAppearance.BorderColor.ToAndroidColor();
        }
        void UpdateFocusedLabelColor() {
            if(PlatformView.IsDisposed()) {
                return;
            }
            PlatformView.FocusedLabelColor = (int)ActualAppearance.FocusedLabelColor.ToAndroidColor();
        }
        void UpdateFocusedBorderColor() {
            if(PlatformView.IsDisposed()) {
                return;
            }
            PlatformView.FocusedBorderColor = (int)ActualAppearance.FocusedBorderColor.ToAndroidColor();
        }
        void UpdateDisabledBoxBackgroundColor() {
            if(PlatformView.IsDisposed()) {
                return;
            }
            PlatformView.DisabledBoxBackgroundColor = (int)ActualAppearance.DisabledBackgroundColor.ToAndroidColor();
        }
        void UpdateDisabledTextColor() {
            if(PlatformView.IsDisposed()) {
                return;
            }
            PlatformView.DisabledTextColor = (int)ActualAppearance.DisabledTextColor.ToAndroidColor();
        }
        void UpdateDisabledLabelColor() {
            if(PlatformView.IsDisposed()) {
                return;
            }
            PlatformView.DisabledLabelColor = (int)ActualAppearance.DisabledLabelColor.ToAndroidColor();
        }
        void UpdateDisabledHelpTextColor() {
            if(PlatformView.IsDisposed()) {
                return;
            }
            PlatformView.DisabledHelpTextColor = (int)ActualAppearance.DisabledHelpTextColor.ToAndroidColor();
        }
        void UpdateDisabledBorderColor() {
            if(PlatformView.IsDisposed()) {
                return;
            }
            PlatformView.DisabledBorderColor = (int)ActualAppearance.DisabledBorderColor.ToAndroidColor();
        }
        void UpdateCursorColor() {
            if(PlatformView.IsDisposed()) {
                return;
            }
            PlatformView.CursorColor = (int)ActualAppearance.CursorColor.ToAndroidColor();
        }
        void UpdateBorderThickness() {
            if(PlatformView.IsDisposed()) {
                return;
            }
            PlatformView.SetBorderThickness((float)ActualAppearance.BorderThickness, global::Android.Util.ComplexUnitType.Dip);
        }
        void UpdateFocusedBorderThickness() {
            if(PlatformView.IsDisposed()) {
                return;
            }
            PlatformView.SetFocusedBorderThickness((float)ActualAppearance.FocusedBorderThickness, global::Android.Util.ComplexUnitType.Dip);
        }
        void UpdateDisabledBorderThickness() {
            if(PlatformView.IsDisposed()) {
                return;
            }
            PlatformView.SetDisabledBorderThickness((float)ActualAppearance.DisabledBorderThickness, global::Android.Util.ComplexUnitType.Dip);
        }
        /// <summary>
        /// The drawable loads asynchronously, and visibility is reapplied in the callback. This
        /// undoes the temporary hide that UpdateAll applies before the drawable exists.
        /// </summary>
        void UpdateErrorIcon() {
            if(PlatformView.IsDisposed()) {
                return;
            }
            UpdateIconCore(VirtualView.ErrorIcon, (d) => {
                PlatformView.ErrorIcon = d;
                UpdateErrorIconVisibility();
            });
        }
        void UpdateClearIcon() {
            if(PlatformView.IsDisposed()) {
                return;
            }
            UpdateIconCore(VirtualView.ClearIcon, (d) => {
                PlatformView.ClearIcon = d;
                UpdateClearIconVisibility();
            });
        }
        void UpdateStartIcon() {
            if(PlatformView.IsDisposed()) {
                return;
            }
            UpdateIconCore(VirtualView.StartIcon, (d) => {
                PlatformView.StartIcon = d;
                UpdateStartIconVisibility();
            });
        }
        void UpdateEndIcon() {
            if(PlatformView.IsDisposed()) {
                return;
            }
            UpdateIconCore(VirtualView.EndIcon, (d) => {
                PlatformView.EndIcon = d;
                UpdateEndIconVisibility();
            });
        }
        /// <summary>
        /// Does nothing unless BoxPadding was explicitly set on the element, so the native default
        /// padding is kept otherwise.
        /// </summary>
        void UpdateBoxPadding() {
            if(!VirtualView.IsSet(EditBase.BoxPaddingProperty) || PlatformView.IsDisposed()) {
                return;
            }
            var padding = ActualAppearance.BoxPadding;
            // A NaN on any side resets all four sides to the native default instead of applying a
            // partial padding.
            if(double.IsNaN(padding.Left) || double.IsNaN(padding.Top) || double.IsNaN(padding.Right) || double.IsNaN(padding.Bottom)) {
                PlatformView.ResetBoxPadding();
            } else {
                PlatformView.SetBoxPadding(global::Android.Util.ComplexUnitType.Dip, (float)padding.Left, (float)padding.Top, (float)padding.Right, (float)padding.Bottom);
            }
            MauiReflection.VisualElement.PlatformSizeChanged(VirtualView);
        }
        void UpdateBottomTextTopIndent() {
            if(PlatformView.IsDisposed()) {
                return;
            }
            PlatformView.SetBottomTextTopIndent((float)ActualAppearance.BottomTextTopIndent, global::Android.Util.ComplexUnitType.Dip);
            MauiReflection.VisualElement.PlatformSizeChanged(VirtualView);
        }
        void UpdateIconVerticalAlignment() {
            if(PlatformView.IsDisposed()) {
                return;
            }
            PlatformView.StartIconVerticalGravity = VirtualView.IconVerticalAlignment.ToGravity();
            PlatformView.EndIconVerticalGravity = VirtualView.IconVerticalAlignment.ToGravity();
        }
        void UpdateIconIndent() {
            if(PlatformView.IsDisposed()) {
                return;
            }
            PlatformView.SetIconIndent((float)ActualAppearance.IconIndent, global::Android.Util.ComplexUnitType.Dip);
            MauiReflection.VisualElement.PlatformSizeChanged(VirtualView);
        }
        void UpdateIconSpacing() {
            if(PlatformView.IsDisposed()) {
                return;
            }
            PlatformView.SetIconSpacing((float)ActualAppearance.IconSpacing, global::Android.Util.ComplexUnitType.Dip);
            MauiReflection.VisualElement.PlatformSizeChanged(VirtualView);
        }
        /// <summary>
        /// A Default return type maps to DefaultImeOptions, which is Done unless a derived handler
        /// overrides it; every other value is converted to its Android IME action.
        /// </summary>
        protected void UpdateReturnType() {
            if(PlatformView.IsDisposed()) {
                return;
            }
            var returnType = VirtualView.ReturnType;
            PlatformView.ImeActionOptions = returnType == ReturnType.Default
                ? DefaultImeOptions : returnType.ToAndroidImeAction();
        }
        /// <summary>
        /// Hands the prebuilt listener to the native view only when the element has a start-icon
        /// click handler, and passes null otherwise; the end and clear variants below follow the
        /// same rule.
        /// </summary>
        void UpdateStartIconClickListener() {
            if(PlatformView.IsDisposed()) {
                return;
            }
            var listener = Controller.HasStartIconClickedHandler
                ? startIconClickedListener : null;
            PlatformView.SetStartIconClickedListener(listener);
        }
        void UpdateEndIconClickListener() {
            if(PlatformView.IsDisposed()) {
                return;
            }
            var listener = Controller.HasEndIconClickedHandler
                ? endIconClickedListener : null;
            PlatformView.SetEndIconClickedListener(listener);
        }
        void UpdateClearIconClickListener() {
            if(PlatformView.IsDisposed()) {
                return;
            }
            OnClickHandledListener listener = Controller.HasClearIconClickedHandler
                ? clearIconClickedListener : null;
            PlatformView.SetClearIconClickedListener(listener);
        }
        /// <summary>
        /// Dispatches a changed property name to its updater. Some names fan out to several
        /// updaters and some share one. Names not listed fall through to the base handler, and
        /// nothing runs once the native view is disposed.
        /// </summary>
        public override void UpdateValue(string property) {
            if(PlatformView.IsDisposed()) {
                return;
            }
            switch(property) {
                // Alignment options and size requests all feed the same width/height decision, so
                // any of them rebuilds the layout parameters.
                case nameof(EditBase.VerticalOptions):
                case nameof(EditBase.HorizontalOptions):
                case nameof(VisualElement.WidthRequest):
                case nameof(VisualElement.HeightRequest):
                    UpdateLayoutParams(); break;
                case nameof(EditBase.AllowAnimation):
                    UpdateAllowAnimation(); break;
                case nameof(EditBase.HasError):
                    UpdateHasError(); break;
                case nameof(EditBase.IsLabelFloating):
                    UpdateIsLabelFloating(); break;
                case nameof(EditBase.IsStartIconVisible):
                    UpdateStartIconVisibility(); break;
                case nameof(EditBase.IsEndIconVisible):
                    UpdateEndIconVisibility(); break;
                case nameof(EditBase.IsErrorIconVisible):
                    UpdateErrorIconVisibility(); break;
                case nameof(EditBase.ClearIconVisibility):
                    UpdateClearIconVisibility(); break;
                case nameof(EditBase.ReturnType):
                    UpdateReturnType(); break;
                case nameof(EditBase.StartIconCommand):
                    UpdateStartIconClickListener(); break;
                case nameof(EditBase.EndIconCommand):
                    UpdateEndIconClickListener(); break;
                case nameof(EditBase.ClearIconCommand):
                    UpdateClearIconClickListener(); break;
                case nameof(EditBase.LabelText):
                    UpdateLabelText(); break;
                case nameof(EditBase.PlaceholderText):
                    UpdatePlaceholderText(); break;
                case nameof(EditBase.HelpText):
                    UpdateHelpText(); break;
                case nameof(EditBase.ErrorText):
                    UpdateErrorText(); break;
                case nameof(EditBase.StartIcon):
                    UpdateStartIcon(); break;
                case nameof(EditBase.EndIcon):
                    UpdateEndIcon(); break;
                case nameof(EditBase.ErrorIcon):
                    UpdateErrorIcon(); break;
                case nameof(EditBase.ClearIcon):
                    UpdateClearIcon(); break;
                case nameof(EditBase.BoxHeight):
                    UpdateBoxHeight(); break;
                case nameof(EditBase.BoxMinHeight):
                    UpdateMinBoxHeight(); break;
                case nameof(EditBase.BoxMinWidth):
                    UpdateMinBoxWidth(); break;
                case nameof(EditBase.BoxPadding):
                    UpdateBoxPadding(); break;
                case nameof(EditBase.IconIndent):
                    UpdateIconIndent(); break;
                case nameof(EditBase.IconSpacing):
                    UpdateIconSpacing(); break;
                case nameof(EditBase.BottomTextTopIndent):
                    UpdateBottomTextTopIndent(); break;
                case nameof(EditBase.IconVerticalAlignment):
                    UpdateIconVerticalAlignment(); break;
                case nameof(EditBase.TextVerticalAlignment):
                    UpdateTextGravity(); break;
                case nameof(EditBase.TextHorizontalAlignment):
                    UpdateTextGravity(); break;
                case nameof(EditBase.ReserveBottomTextLine):
                    UpdateReserveBottomTextLine(); break;
                case nameof(EditBase.BoxMode):
                    UpdateBoxMode(); break;
                case nameof(EditBase.CornerMode):
                    UpdateCornerMode(); break;
                case nameof(EditBase.TextFontSize):
                    UpdateTextFont(); break;
                case nameof(EditBase.LabelFontSize):
                    UpdateLabelFont(); break;
                case nameof(EditBase.CharacterCasing):
                    UpdateCharacterCasing(); break;
                case nameof(EditBase.IsReadOnly):
                    UpdateReadOnly(); break;
                // The label font is built from the text font family and attributes, so a change to
                // either refreshes both the text font and the label font.
                case nameof(EditBase.TextFontFamily):
                case nameof(EditBase.TextFontAttributes):
                    UpdateTextFont();
                    UpdateLabelFont(); break;
                case nameof(EditBase.BottomTextFontSize):
                case nameof(EditBase.BottomTextFontAttributes):
                case nameof(EditBase.BottomTextFontFamily):
                    UpdateBottomFont(); break;
                case nameof(EditBase.CornerRadius):
                    UpdateCornerRadius(); break;
                case nameof(EditBase.BackgroundColor):
                    UpdateBoxBackgroundColor(); break;
                case nameof(EditBase.TextColor):
                    UpdateTextColor(); break;
                case nameof(EditBase.LabelColor):
                    UpdateLabelColor(); break;
                case nameof(EditBase.PlaceholderColor):
                    UpdatePlaceholderColor(); break;
                case nameof(EditBase.HelpTextColor):
                    UpdateHelpTextColor(); break;
                case nameof(EditBase.BorderColor):
                    UpdateBorderColor(); break;
                // The error color also drives the error icon color, so both are refreshed.
                case nameof(EditBase.ErrorColor):
                    UpdateErrorColor();
                    UpdateErrorIconColor(); break;
                // IconColor affects all four icons through their resolved colors, so all of them
                // are updated together.
                case nameof(EditBase.IconColor):
                    UpdateIconsColors(); break;
                case nameof(EditBase.DisabledIconColor):
                    UpdateDisabledIconsColor(); break;
                case nameof(EditBase.ErrorIconColor):
                    UpdateErrorIconColor(); break;
                case nameof(EditBase.ClearIconColor):
                    UpdateClearIconColor(); break;
                case nameof(EditBase.StartIconColor):
                    UpdateStartIconColor(); break;
                case nameof(EditBase.EndIconColor):
                    UpdateEndIconColor(); break;
                case nameof(EditBase.FocusedLabelColor):
                    UpdateFocusedLabelColor(); break;
                case nameof(EditBase.FocusedBorderColor):
                    UpdateFocusedBorderColor(); break;
                case nameof(EditBase.DisabledBackgroundColor):
                    UpdateDisabledBoxBackgroundColor(); break;
                case nameof(EditBase.DisabledTextColor):
                    UpdateDisabledTextColor(); break;
                case nameof(EditBase.DisabledLabelColor):
                    UpdateDisabledLabelColor(); break;
                case nameof(EditBase.DisabledHelpTextColor):
                    UpdateDisabledHelpTextColor(); break;
                case nameof(EditBase.DisabledBorderColor):
                    UpdateDisabledBorderColor(); break;
                case nameof(EditBase.BorderThickness):
                    UpdateBorderThickness(); break;
                case nameof(EditBase.FocusedBorderThickness):
                    UpdateFocusedBorderThickness(); break;
                case nameof(EditBase.DisabledBorderThickness):
                    UpdateDisabledBorderThickness(); break;
                case nameof(EditBase.CursorColor):
                    UpdateCursorColor(); break;
                default:
                    base.UpdateValue(property);
                    break;
            }
        }
        /// <summary>
        /// Pushes every property to the native view; ConnectHandler calls it inside a render
        /// suspension. Icons that have a source are hidden before their drawables load, and each
        /// icon's load callback restores its real visibility.
        /// </summary>
        protected override void UpdateAll() {
            if(PlatformView.IsDisposed()) {
                return;
            }
            UpdateLayoutParams();
            UpdateBoxBackgroundColor();
            UpdateAllowAnimation();
            UpdateHasError();
            UpdateIsLabelFloating();
            UpdateReturnType();
            UpdateCharacterCasing();
            UpdateReadOnly();
            // Hiding an icon whose source is set avoids showing an empty icon slot until the
            // asynchronous drawable arrives; icons with no source get their visibility applied
            // directly.
            if(VirtualView.StartIcon != null) {
                PlatformView.StartIconVisible = false;
            } else {
                UpdateStartIconVisibility();
            }
            if(VirtualView.EndIcon != null) {
                PlatformView.EndIconVisible = false;
            } else {
                UpdateEndIconVisibility();
            }
            if(VirtualView.ErrorIcon != null) {
                PlatformView.ErrorIconVisible = false;
            } else {
                UpdateErrorIconVisibility();
            }
            if(VirtualView.ClearIcon != null) {
                PlatformView.ClearIconVisibility = DXIconVisibility.Never;
            } else {
                UpdateClearIconVisibility();
            }
            UpdateStartIcon();
            UpdateEndIcon();
            UpdateErrorIcon();
            UpdateClearIcon();
            UpdateLabelText();
            UpdatePlaceholderText();
            UpdateHelpText();
            UpdateErrorText();
            UpdateBoxMode();
            UpdateCornerMode();
            UpdateMinBoxHeight();
            UpdateMinBoxWidth();
            UpdateBoxHeight();
            UpdateBoxPadding();
            UpdateIconIndent();
            UpdateIconSpacing();
            UpdateBottomTextTopIndent();
            UpdateIconVerticalAlignment();
            UpdateTextGravity();
            UpdateBorderThickness();
            UpdateFocusedBorderThickness();
            UpdateDisabledBorderThickness();
            UpdateReserveBottomTextLine();
            // UpdateTextFont must precede UpdateLabelFont, because the label's default fallback
            // reads the text typeface that UpdateTextFont caches.
            UpdateTextFont();
            UpdateBottomFont();
            UpdateLabelFont();
            UpdateCornerRadius();
            UpdateBoxBackgroundColor();
            UpdateTextColor();
            UpdateLabelColor();
            UpdatePlaceholderColor();
            UpdateHelpTextColor();
            UpdateErrorColor();
            UpdateBorderColor();
            UpdateIconsColors();
            UpdateDisabledIconsColor();
            UpdateFocusedLabelColor();
            UpdateFocusedBorderColor();
            UpdateDisabledBoxBackgroundColor();
            UpdateDisabledTextColor();
            UpdateDisabledLabelColor();
            UpdateDisabledHelpTextColor();
            UpdateDisabledBorderColor();
            UpdateCursorColor();
            // Click listeners are attached last, after the icons and their visibility have been
            // set.
            UpdateStartIconClickListener();
            UpdateEndIconClickListener();
            UpdateClearIconClickListener();
        }
        /// <summary>
        /// Raised by the controller when an icon's click handler is added or removed; it reattaches
        /// or detaches the matching native listener. The Error case leaves listeners unchanged.
        /// </summary>
        internal void IconClickedHandlerChanged(object sender, IconClickedEventArgs e) {
            switch(e.IconType) {
                case IconType.Start:
                    UpdateStartIconClickListener();
                    break;
                case IconType.End:
                    UpdateEndIconClickListener();
                    break;
                case IconType.Clear:
                    UpdateClearIconClickListener();
                    break;
                case IconType.Error:
                    break;
            }
        }
        /// <summary>
        /// Raised by the controller when an icon source changes; it reloads only that icon. Derived
        /// handlers may override it to handle more icons.
        /// </summary>
        internal virtual void OnIconPropertyChanged(object sender, IconPropertyChangedArgs e) {
            switch(e.IconType) {
                case IconType.Start:
                    UpdateStartIcon();
                    break;
                case IconType.End:
                    UpdateEndIcon();
                    break;
                case IconType.Clear:
                    UpdateClearIcon();
                    break;
                case IconType.Error:
                    UpdateErrorIcon();
                    break;
            }
        }
        /// <summary>
        /// Handles the keyboard action key. For Next, it moves focus to the following native editor
        /// under the same root and returns true so the action counts as handled. For any other
        /// action it hides the keyboard and returns false. In both cases the controller's Completed
        /// notification is sent.
        /// </summary>
        protected virtual bool OnEditorAction([GeneratedEnum] ImeAction actionId) {
            bool result;
            if(actionId == ImeAction.Next) {
                DevExpress.Android.Editors.EditBase nextControl = null;
                // The search is limited to the nearest container below a Page, popup or bottom
                // sheet, so focus never jumps outside it.
                var root = GetRootElement(VirtualView);
                if(root != null) {
                    var controlCoord = new int[2];
                    PlatformView.GetLocationOnScreen(controlCoord);
                    // Keeps only editors at or right of and at or below this one on screen, then
                    // sorts them by position using PointComparer. Example: with this editor at
                    // (100, 400), an editor at (300, 450) is kept and one at (50, 500) is dropped
                    // because 50 < 100. This editor itself passes because its coordinates are
                    // equal.
                    var items = root.GetPlatformChildrenInTree()
                        .OfType<DevExpress.Android.Editors.EditBase>()
                        .Where(e => {
                            var c = new int[2];
                            e.GetLocationOnScreen(c);
                            return c[0] >= controlCoord[0] && c[1] >= controlCoord[1];
                        })
                        .OrderBy(e => {
                            var eCoord = new int[2];
                            e.GetLocationOnScreen(eCoord);
                            return new Microsoft.Maui.Graphics.Point(eCoord[0], eCoord[1]);
                        }, new PointComparer())
                        .SkipWhile(e => e != PlatformView);
                    if(items.Any()) {
                        nextControl = items.Skip(1).FirstOrDefault();
                    }
                }
                if(nextControl != null) {
                    nextControl.RequestFocus();
                    // If the newly focused view is not a text editor, it takes no typing, so the
                    // keyboard is hidden.
                    if(!nextControl.InternalEditor.OnCheckIsTextEditor()) {
                        KeyboardManager.HideKeyboard(PlatformView);
                    }
                } else {
                    // With no next editor, focus is cleared and the keyboard hidden, ending input
                    // on this chain of editors.
                    PlatformView.ClearFocus();
                    KeyboardManager.HideKeyboard(PlatformView);
                }
                result = true;
            } else {
                KeyboardManager.HideKeyboard(PlatformView);
                result = false;
            }
            Controller.SendCompleted();
            return result;
        }
        /// <summary>
        /// Climbs parents until the next parent is null, a Page, a popup or a bottom sheet, and
        /// returns the topmost element below that boundary. An element whose parent is a Page
        /// returns itself, and null input returns null.
        /// </summary>
        Element GetRootElement(Element view) {
            if(view == null) {
                return null;
            }
            var parent = view;
            while(parent.Parent != null && parent.Parent is not Page && parent.Parent is not DXPopup && parent.Parent is not BottomSheet) {
                parent = parent.Parent;
            }
            return parent;
        }
        /// <summary>
        /// Java-side listener so the native editor can report focus changes; it forwards each
        /// change to the owning handler.
        /// </summary>
        class OnFocusChangeListener: Java.Lang.Object, global::Android.Views.View.IOnFocusChangeListener {
            readonly EditBaseHandler<TVirtualView, TNativeView> handler;
            public OnFocusChangeListener(EditBaseHandler<TVirtualView, TNativeView> handler) {
                this.handler = handler;
            }
            public void OnFocusChange(global::Android.Views.View v, bool hasFocus) {
                handler.HandlePlatformFocusChange(hasFocus);
            }
        }
        /// <summary>
        /// Java-side gesture listener; a single tap-up maps to the element's tap event, and double
        /// tap and long press map to their own events.
        /// </summary>
        class EditorGestureListener: Java.Lang.Object, IEditorGestureListener {
            readonly EditBaseHandler<TVirtualView, TNativeView> handler;
            public EditorGestureListener(EditBaseHandler<TVirtualView, TNativeView> handler) {
                this.handler = handler;
            }
            public bool OnDoubleTap() => handler.OnDoubleTap();
            public bool OnLongPress() => handler.OnLongPress();
            public bool OnSingleTapUp() => handler.OnTap();
        }
        /// <summary>
        /// Java-side listener for the keyboard action key; its return value reports to the native
        /// editor whether the handler consumed the action.
        /// </summary>
        class OnEditActionListener: Java.Lang.Object, IOnEditActionListener {
            readonly EditBaseHandler<TVirtualView, TNativeView> handler;
            public OnEditActionListener(EditBaseHandler<TVirtualView, TNativeView> handler) {
                this.handler = handler;
            }
            public bool OnEditorAction([GeneratedEnum] global::Android.Views.InputMethods.ImeAction actionId) {
                return handler.OnEditorAction(actionId);
            }
        }
    }
}
