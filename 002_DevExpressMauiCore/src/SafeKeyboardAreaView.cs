using System;
using System.Threading.Tasks;
using DevExpress.Maui.Core.Internal;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace DevExpress.Maui.Core {
    /// <summary>
    /// How the keyboard area is sized: None keeps the size of the soft keyboard it stands in for,
    /// Layout fits the area to its content.
    /// </summary>
    public enum KeyboardAreaSizeMode { None, Layout }

    /// <summary>
    /// Shows Content above an area where the soft keyboard would be; while IsOpened that area
    /// shows KeyboardAreaContent instead (a form in place of the keyboard). The keyboard area
    /// content is a child only while the area is open. Plain net10.0 has no soft keyboard, so the
    /// area always takes its content's height.
    /// </summary>
    public class SafeKeyboardAreaView : DXBorder {
        static readonly BPRegistrar<SafeKeyboardAreaView> BP = new BPRegistrar<SafeKeyboardAreaView>();
        public static readonly BindableProperty FitKeyboardAreaToContentProperty = BP.Create<KeyboardAreaSizeMode>(nameof(FitKeyboardAreaToContent), KeyboardAreaSizeMode.None);
        public static readonly BindableProperty KeyboardAreaContentProperty = BP.Create<View>(nameof(KeyboardAreaContent), null, (x, ov, nv) => x.UpdateKeyboardArea(ov));
        public static readonly BindableProperty IsOpenedProperty = BP.Create<bool>(nameof(IsOpened), false, (x, ov, nv) => x.OnIsOpenedChanged(), mode: BindingMode.TwoWay);

        public KeyboardAreaSizeMode FitKeyboardAreaToContent {
            get { return (KeyboardAreaSizeMode)GetValue(FitKeyboardAreaToContentProperty); }
            set { SetValue(FitKeyboardAreaToContentProperty, value); }
        }
        public View KeyboardAreaContent {
            get { return (View)GetValue(KeyboardAreaContentProperty); }
            set { SetValue(KeyboardAreaContentProperty, value); }
        }
        public bool IsOpened {
            get { return (bool)GetValue(IsOpenedProperty); }
            set { SetValue(IsOpenedProperty, value); }
        }

        TaskCompletionSource closeCompletion;

        public Task ShowAsync() {
            IsOpened = true;
            return Task.CompletedTask;
        }
        public Task CloseAsync() {
            IsOpened = false;
            return Task.CompletedTask;
        }
        /// <summary>
        /// Completes once the area is closed; at once if it is not open.
        /// </summary>
        public Task WaitForCloseAsync() {
            if(!IsOpened) return Task.CompletedTask;
            closeCompletion ??= new TaskCompletionSource();
            return closeCompletion.Task;
        }

        void OnIsOpenedChanged() {
            UpdateKeyboardArea(KeyboardAreaContent);
            if(IsOpened) return;
            TaskCompletionSource completion = closeCompletion;
            closeCompletion = null;
            completion?.TrySetResult();
        }
        void UpdateKeyboardArea(View oldContent) {
            if(oldContent != null) VisualChildrenCore.Remove(oldContent);
            if(IsOpened && KeyboardAreaContent != null) VisualChildrenCore.Add(KeyboardAreaContent);
        }
        View OpenedKeyboardArea => IsOpened ? KeyboardAreaContent : null;

        protected override Size MeasureCore(Size s) {
            Size area = OpenedKeyboardArea == null ? Size.Zero : MeasureChild(OpenedKeyboardArea, s);
            Size content = base.MeasureCore(new Size(s.Width, Math.Max(0, s.Height - area.Height)));
            return new Size(Math.Max(content.Width, area.Width), content.Height + area.Height);
        }
        protected override void ArrangeCore(Rect bounds) {
            double areaHeight = OpenedKeyboardArea == null ? 0 : Math.Min(GetDesiredSize(OpenedKeyboardArea).Height, bounds.Height);
            base.ArrangeCore(new Rect(bounds.X, bounds.Y, bounds.Width, bounds.Height - areaHeight));
            if(OpenedKeyboardArea != null)
                ArrangeChild(OpenedKeyboardArea, new Rect(bounds.X, bounds.Bottom - areaHeight, bounds.Width, areaHeight));
        }
    }
}
