/*
 * Describes a layout element placed in rows, possibly spanning more than one. RowIndex can be read
 * and set. The bottom row index, row span, row order and item order within a row are read-only,
 * each bound to a Java getter. The nested DefaultImpls class wraps two static Java routines that
 * take the element as an explicit first argument: one draws it, and one computes its bottom row
 * index. A managed implementation can call those routines for both members. Both wrappers pass JNI
 * arguments through a stack-allocated array and keep the managed wrappers alive until the call
 * returns.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace DevExpress.Android.Editors.Layout
{
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.devexpress.editors.layout']/interface[@name='SpannedElement']"
	[Register ("com/devexpress/editors/layout/SpannedElement", "", "DevExpress.Android.Editors.Layout.ISpannedElementInvoker")]
	public interface ISpannedElement : global::DevExpress.Android.Editors.Layout.IElement, global::Android.Runtime.IJavaObject, global::Java.Interop.IJavaPeerable {

		// Metadata.xml XPath method reference: path="/api/package[@name='com.devexpress.editors.layout']/interface[@name='SpannedElement']/method[@name='getBottomRowIndex' and count(parameter)=0]"
		int BottomRowIndex { [Register ("getBottomRowIndex", "()I", "GetGetBottomRowIndexHandler:DevExpress.Android.Editors.Layout.ISpannedElementInvoker, QuaroVan.a")] get; }

		// Metadata.xml XPath method reference: path="/api/package[@name='com.devexpress.editors.layout']/interface[@name='SpannedElement']/method[@name='getItemOrderInRow' and count(parameter)=0]"
		int ItemOrderInRow { [Register ("getItemOrderInRow", "()I", "GetGetItemOrderInRowHandler:DevExpress.Android.Editors.Layout.ISpannedElementInvoker, QuaroVan.a")] get; }

		// Metadata.xml XPath method reference: path="/api/package[@name='com.devexpress.editors.layout']/interface[@name='SpannedElement']/method[@name='getRowIndex' and count(parameter)=0]"
		int RowIndex { [Register ("getRowIndex", "()I", "GetGetRowIndexHandler:DevExpress.Android.Editors.Layout.ISpannedElementInvoker, QuaroVan.a")] get; [Register ("setRowIndex", "(I)V", "GetSetRowIndex_IHandler:DevExpress.Android.Editors.Layout.ISpannedElementInvoker, QuaroVan.a")] set; }

		// Metadata.xml XPath method reference: path="/api/package[@name='com.devexpress.editors.layout']/interface[@name='SpannedElement']/method[@name='getRowOrder' and count(parameter)=0]"
		int RowOrder { [Register ("getRowOrder", "()I", "GetGetRowOrderHandler:DevExpress.Android.Editors.Layout.ISpannedElementInvoker, QuaroVan.a")] get; }

		// Metadata.xml XPath method reference: path="/api/package[@name='com.devexpress.editors.layout']/interface[@name='SpannedElement']/method[@name='getRowSpan' and count(parameter)=0]"
		int RowSpan { [Register ("getRowSpan", "()I", "GetGetRowSpanHandler:DevExpress.Android.Editors.Layout.ISpannedElementInvoker, QuaroVan.a")] get; }

		// Metadata.xml XPath interface reference: path="/api/package[@name='com.devexpress.editors.layout']/interface[@name='SpannedElement']/class[@name='DefaultImpls']"
		[global::Android.Runtime.Register ("com/devexpress/editors/layout/SpannedElement$DefaultImpls", DoNotGenerateAcw=true)]
		public sealed class DefaultImpls : global::Java.Lang.Object {

			/// <summary>
			/// Returns the handle of SpannedElement$DefaultImpls, resolved through this class's own
			/// _members.
			/// </summary>
			internal static new IntPtr class_ref {
				get {
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			/// <summary>
			/// Every instance shares the same static peer-members object and its cached method
			/// lookups.
			/// </summary>
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get { return _members; }
			}

			/// <summary>
			/// The Java class handle the base type treats as this binding's class; it matches
			/// class_ref.
			/// </summary>
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			protected override IntPtr ThresholdClass {
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			/// <summary>
			/// Reports DefaultImpls as the managed type paired with that Java class.
			/// </summary>
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Used only inside this assembly to wrap a Java reference; transfer says whether the
			/// base adopts, releases or leaves it.
			/// </summary>
			internal DefaultImpls (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

			/// <summary>
			/// Created once when the type initializes; both static wrappers below find their
			/// methods through it by id string.
			/// </summary>
			static readonly global::Java.Interop.JniPeerMembers _members =  new XAPeerMembers ("com/devexpress/editors/layout/SpannedElement$DefaultImpls", typeof (DefaultImpls));

			// Metadata.xml XPath method reference: path="/api/package[@name='com.devexpress.editors.layout']/interface[@name='SpannedElement']/class[@name='DefaultImpls']/method[@name='draw' and count(parameter)=2 and parameter[1][@type='com.devexpress.editors.layout.SpannedElement'] and parameter[2][@type='android.graphics.Canvas']]"
			[Register ("draw", "(Lcom/devexpress/editors/layout/SpannedElement;Landroid/graphics/Canvas;)V", "")]
			public static unsafe void Draw (global::DevExpress.Android.Editors.Layout.ISpannedElement _this, global::Android.Graphics.Canvas canvas)
			{
				// The signature takes a SpannedElement and a Canvas and returns void, which sets
				// it apart from the other draw helpers.
				const string __id = "draw.(Lcom/devexpress/editors/layout/SpannedElement;Landroid/graphics/Canvas;)V";
				try {
					// Two stack slots, one for the element and one for the canvas.
					JniArgumentValue* __args = stackalloc JniArgumentValue [2];
					// A null element is sent as IntPtr.Zero; a non-null one must be a
					// Java.Lang.Object subclass, or the cast throws first.
					__args [0] = new JniArgumentValue (_this == null ? IntPtr.Zero : ((global::Java.Lang.Object) _this).Handle);
					__args [1] = new JniArgumentValue ((canvas == null) ? IntPtr.Zero : ((global::Java.Lang.Object) canvas).Handle);
					// The static void call runs with both handles; the finally block runs whether
					// or not it throws.
					_members.StaticMethods.InvokeVoidMethod (__id, __args);
				} finally {
					// Keeps both wrappers reachable until the Java side no longer needs their
					// handles.
					global::System.GC.KeepAlive (_this);
					global::System.GC.KeepAlive (canvas);
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.devexpress.editors.layout']/interface[@name='SpannedElement']/class[@name='DefaultImpls']/method[@name='getBottomRowIndex' and count(parameter)=1 and parameter[1][@type='com.devexpress.editors.layout.SpannedElement']]"
			[Register ("getBottomRowIndex", "(Lcom/devexpress/editors/layout/SpannedElement;)I", "")]
			public static unsafe int GetBottomRowIndex (global::DevExpress.Android.Editors.Layout.ISpannedElement _this)
			{
				// This method takes only the element and returns I, a Java int, so the wrapper
				// needs one argument slot and returns int.
				const string __id = "getBottomRowIndex.(Lcom/devexpress/editors/layout/SpannedElement;)I";
				try {
					// The element is the only argument, so a single stack slot is enough.
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// Passing null sends IntPtr.Zero; a non-null value that isn't a
					// Java.Lang.Object subclass throws at the cast.
					__args [0] = new JniArgumentValue (_this == null ? IntPtr.Zero : ((global::Java.Lang.Object) _this).Handle);
					// A Java int maps directly onto a C# int, so the result needs no conversion
					// and is returned as is.
					var __rm = _members.StaticMethods.InvokeInt32Method (__id, __args);
					return __rm;
				} finally {
					// Only the element is kept alive, since it is the only reference passed to
					// Java.
					global::System.GC.KeepAlive (_this);
				}
			}

		}

	}
}
