/*
 * Abstract Android ViewGroup base with the two standard constructors and a CheckLayoutLoop hook
 * for measured sizes; the hook's body is empty.
 */
using Android.Content;
using Android.Runtime;
using Android.Views;

namespace DevExpress.Maui.Core.Internal {
    public abstract class DiagnosticViewGroup : ViewGroup {
        protected DiagnosticViewGroup(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) {
        }

        protected DiagnosticViewGroup(Context context) : base(context) {
        }

        protected void CheckLayoutLoop(int w, int h) {
        }
    }
}
