/*
 * Android handler for InputChipGroup whose view provider appends one extra item after the chips:
 * the platform view of the group's inner editor. The handler applies EditorMinimumWidth and
 * EditorMinimumHeight to that trailing view, which it fetches at index Chips.Count. The provider
 * reports one more item than its base, routes the last position and anything beyond it to the
 * editor, and disconnects the editor's handler on disposal.
 */
using Android.Views;
using DevExpress.Android.Editors;
using DevExpress.Maui.Core.Internal;
using Microsoft.Maui;
using MauiContextExtensions = Microsoft.Maui.Platform.ContextExtensions;
using AndroidView = Android.Views.View;

namespace DevExpress.Maui.Editors.Internal {
    public class InputChipGroupHandler : ChipGroupHandler<InputChipGroup> {
        protected override InputChipGroupActualAppearance ActualAppearance => (InputChipGroupActualAppearance)base.ActualAppearance;

        internal override CGViewProvider<InputChipGroup> CreateViewProvider(global::Android.Content.Context context) {
            return new InCGViewProvider(this, context);
        }

        public override void UpdateValue(string propertyName) {
            switch(propertyName) {
                case "EditorMinimumWidth":
                    // The editor is fetched at index Chips.Count, and the provider returns the
                    // editor's platform view for any index at or past its last position.
                    AndroidView widthEditorView = viewProvider.GetViewByIndex(Element.Chips.Count);
                    // Layout parameters are reset to MatchParent in both directions, then the
                    // minimum is converted from device-independent units to pixels.
                    widthEditorView.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
                    widthEditorView.SetMinimumWidth((int)MauiContextExtensions.ToPixels(Context, ActualAppearance.EditorMinimumWidth));
                    return;
                case "EditorMinimumHeight":
                    AndroidView heightEditorView = viewProvider.GetViewByIndex(Element.Chips.Count);
                    // Same steps as for the width, applied to the minimum height.
                    heightEditorView.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
                    heightEditorView.SetMinimumHeight((int)MauiContextExtensions.ToPixels(Context, ActualAppearance.EditorMinimumHeight));
                    return;
                default:
                    base.UpdateValue(propertyName);
                    return;
            }
        }
    }

    class InCGViewProvider : CGViewProvider<InputChipGroup> {
        /// <summary>
        /// Assigned in InitView; GetViewByIndex and Dispose both use it, so InitView must run
        /// first.
        /// </summary>
        IPlatformViewHandler editorHandler;

        public InCGViewProvider(InputChipGroupHandler handler, global::Android.Content.Context context) : base(handler, context) {
        }

        /// <summary>
        /// One extra slot for the inner editor: with a base count of 3, indices 0 to 2 are chips
        /// and index 3 is the editor.
        /// </summary>
        public override int ItemCount => base.ItemCount + 1;

        internal override void InitView(InputChipGroup inputChipGroup) {
            base.InitView(inputChipGroup);
            AssignEditorHandler();
        }

        public override AndroidView GetViewByIndex(int index) {
            // Any index from ItemCount - 1 upward maps to the editor view rather than a chip.
            if(index >= ItemCount - 1)
                return editorHandler.PlatformView;
            return base.GetViewByIndex(index);
        }

        public override void UpdateView(AndroidView view, int index) {
            if(index < ItemCount - 1) {
                base.UpdateView(view, index);
                return;
            }
            // For the editor slot only visibility is synced, taken from InnerEditor.IsVisible.
            view.Visibility = ConvertToVisibility(chipGroup.InnerEditor.IsVisible);
        }

        public override ChipItemsProviderViewType GetViewTypeByIndex(int index) {
            // The editor slot is reported as an InputView so it is not treated as a chip.
            if(index >= ItemCount - 1)
                return ChipItemsProviderViewType.InputView;
            return base.GetViewTypeByIndex(index);
        }

        protected override void Dispose(bool disposing) {
            // The inner editor's handler is disconnected only on explicit disposal, before base
            // disposal runs.
            if(disposing)
                editorHandler.DisconnectHandler();
            base.Dispose(disposing);
        }

        void AssignEditorHandler() {
            editorHandler = chipGroup.InnerEditor.ToHandler();
        }
    }
}
