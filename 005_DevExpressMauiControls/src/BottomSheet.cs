using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DevExpress.Maui.Core;
using DevExpress.Maui.Core.Internal;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace DevExpress.Maui.Controls {
    /// <summary>
    /// The states come under two sets of names: MediumOpen is HalfExpanded and FullOpen is
    /// FullExpanded. Opened is the one open state of a sheet whose AllowedState is Opened.
    /// </summary>
    public enum BottomSheetState {
        Hidden,
        HalfExpanded,
        FullExpanded,
        Opened,
        MediumOpen = HalfExpanded,
        FullOpen = FullExpanded
    }

    /// <summary>
    /// All lets the sheet take any state; Opened limits it to Hidden and Opened.
    /// </summary>
    public enum BottomSheetAllowedState { All, Opened }

    /// <summary>
    /// Sheet that slides Content up from the bottom of the page. Content stays a logical child, so
    /// its bindings follow the sheet's BindingContext, but it is a visual child only while the
    /// sheet is not Hidden.
    /// </summary>
    [ContentProperty(nameof(Content))]
    public class BottomSheet : View, IVisualTreeElement {
        static readonly BPRegistrar<BottomSheet> BP = new BPRegistrar<BottomSheet>();

        public static readonly BindableProperty ContentProperty = BP.Create<View>(nameof(Content), changed: (x, ov, nv) => x.OnContentChanged(ov, nv));
        public static readonly BindableProperty StateProperty = BP.Create(nameof(State), BottomSheetState.Hidden,
            coerce: (x, v) => x.CoerceState(v), changed: (x, ov, nv) => x.OnStateChanged(ov, nv), mode: BindingMode.TwoWay);
        public static readonly BindableProperty AllowedStateProperty = BP.Create(nameof(AllowedState), BottomSheetAllowedState.All);
        public static readonly BindableProperty HalfExpandedRatioProperty = BP.Create(nameof(HalfExpandedRatio), 0.5);
        public static readonly BindableProperty AllowDismissProperty = BP.Create(nameof(AllowDismiss), true);
        public static readonly BindableProperty IsModalProperty = BP.Create(nameof(IsModal), true);
        public static readonly BindableProperty ShowGrabberProperty = BP.Create(nameof(ShowGrabber), true);
        public static readonly BindableProperty PaddingProperty = BP.Create<Thickness>(nameof(Padding));

        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public BottomSheetState State { get => (BottomSheetState)GetValue(StateProperty); set => SetValue(StateProperty, value); }
        public BottomSheetAllowedState AllowedState { get => (BottomSheetAllowedState)GetValue(AllowedStateProperty); set => SetValue(AllowedStateProperty, value); }
        /// <summary>
        /// The share of the page's height the sheet covers when HalfExpanded.
        /// </summary>
        public double HalfExpandedRatio { get => (double)GetValue(HalfExpandedRatioProperty); set => SetValue(HalfExpandedRatioProperty, value); }
        /// <summary>
        /// Whether the user may swipe the sheet down or tap outside it to hide it.
        /// </summary>
        public bool AllowDismiss { get => (bool)GetValue(AllowDismissProperty); set => SetValue(AllowDismissProperty, value); }
        public bool IsModal { get => (bool)GetValue(IsModalProperty); set => SetValue(IsModalProperty, value); }
        public bool ShowGrabber { get => (bool)GetValue(ShowGrabberProperty); set => SetValue(ShowGrabberProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }

        /// <summary>
        /// Opening goes to the first open state the sheet allows.
        /// </summary>
        public bool IsOpen {
            get => State != BottomSheetState.Hidden;
            set {
                if(value == IsOpen) return;
                State = value ? BottomSheetState.HalfExpanded : BottomSheetState.Hidden;
            }
        }

        public event EventHandler<ValueChangedEventArgs<BottomSheetState>> StateChanged;

        TaskCompletionSource<bool> closeSource;
        Element ownerParent;

        /// <summary>
        /// A sheet outside any page is shown on behalf of owner: it takes owner as its parent
        /// until it closes.
        /// </summary>
        public void Show(BottomSheetState state, Element owner) {
            if(Parent == null && owner != null) {
                ownerParent = owner;
                Parent = owner;
            }
            State = state;
        }
        public void Close() {
            State = BottomSheetState.Hidden;
        }
        public Task CloseAsync() {
            Close();
            return Task.CompletedTask;
        }
        /// <summary>
        /// Completes when the sheet is next Hidden, at once if it already is.
        /// </summary>
        public Task WaitForCloseAsync() {
            if(!IsOpen) return Task.CompletedTask;
            closeSource ??= new TaskCompletionSource<bool>();
            return closeSource.Task;
        }

        BottomSheetState CoerceState(BottomSheetState state) {
            if(AllowedState == BottomSheetAllowedState.Opened && state != BottomSheetState.Hidden)
                return BottomSheetState.Opened;
            return state;
        }
        void OnStateChanged(BottomSheetState oldState, BottomSheetState newState) {
            if(newState == BottomSheetState.Hidden) {
                if(ownerParent != null && Parent == ownerParent)
                    Parent = null;
                ownerParent = null;
                var source = closeSource;
                closeSource = null;
                source?.SetResult(true);
            }
            StateChanged?.Invoke(this, new ValueChangedEventArgs<BottomSheetState>(oldState, newState));
        }
        void OnContentChanged(View oldContent, View newContent) {
            if(oldContent != null) RemoveLogicalChild(oldContent);
            if(newContent != null) AddLogicalChild(newContent);
        }

        IReadOnlyList<IVisualTreeElement> IVisualTreeElement.GetVisualChildren() {
            return IsOpen && Content != null ? new IVisualTreeElement[] { Content } : Array.Empty<IVisualTreeElement>();
        }
    }
}
