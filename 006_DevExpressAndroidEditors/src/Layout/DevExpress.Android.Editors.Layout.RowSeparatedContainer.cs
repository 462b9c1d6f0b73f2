/*
 * Adds row-separator state to a type that is both a layout element and a container. It tracks
 * whether this is the last row, whether the last row's separator shows, and which drawable and
 * height the separator uses. All four are get/set pairs, each bound by name and JNI signature to a
 * Java accessor. The nested DefaultImpls class wraps a static Java draw routine typed to this
 * interface. Its peer members, class handle and JNI argument handling follow the same pattern as
 * the element helper, but they bind to a separate Java class, RowSeparatedContainer$DefaultImpls.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace DevExpress.Android.Editors.Layout
{
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.devexpress.editors.layout']/interface[@name='RowSeparatedContainer']"
	[Register ("com/devexpress/editors/layout/RowSeparatedContainer", "", "DevExpress.Android.Editors.Layout.IRowSeparatedContainerInvoker")]
	public interface IRowSeparatedContainer : global::DevExpress.Android.Editors.Layout.IElement, global::DevExpress.Android.Editors.Layout.IContainer, global::Android.Runtime.IJavaObject, global::Java.Interop.IJavaPeerable {

		// Metadata.xml XPath method reference: path="/api/package[@name='com.devexpress.editors.layout']/interface[@name='RowSeparatedContainer']/method[@name='isLastRow' and count(parameter)=0]"
		bool LastRow { [Register ("isLastRow", "()Z", "GetIsLastRowHandler:DevExpress.Android.Editors.Layout.IRowSeparatedContainerInvoker, QuaroVan.a")] get; [Register ("setLastRow", "(Z)V", "GetSetLastRow_ZHandler:DevExpress.Android.Editors.Layout.IRowSeparatedContainerInvoker, QuaroVan.a")] set; }

		// Metadata.xml XPath method reference: path="/api/package[@name='com.devexpress.editors.layout']/interface[@name='RowSeparatedContainer']/method[@name='isLastRowSeparatorVisible' and count(parameter)=0]"
		bool LastRowSeparatorVisible { [Register ("isLastRowSeparatorVisible", "()Z", "GetIsLastRowSeparatorVisibleHandler:DevExpress.Android.Editors.Layout.IRowSeparatedContainerInvoker, QuaroVan.a")] get; [Register ("setLastRowSeparatorVisible", "(Z)V", "GetSetLastRowSeparatorVisible_ZHandler:DevExpress.Android.Editors.Layout.IRowSeparatedContainerInvoker, QuaroVan.a")] set; }

		// Metadata.xml XPath method reference: path="/api/package[@name='com.devexpress.editors.layout']/interface[@name='RowSeparatedContainer']/method[@name='getSeparatorDrawable' and count(parameter)=0]"
		global::Android.Graphics.Drawables.Drawable SeparatorDrawable { [Register ("getSeparatorDrawable", "()Landroid/graphics/drawable/Drawable;", "GetGetSeparatorDrawableHandler:DevExpress.Android.Editors.Layout.IRowSeparatedContainerInvoker, QuaroVan.a")] get; [Register ("setSeparatorDrawable", "(Landroid/graphics/drawable/Drawable;)V", "GetSetSeparatorDrawable_Landroid_graphics_drawable_Drawable_Handler:DevExpress.Android.Editors.Layout.IRowSeparatedContainerInvoker, QuaroVan.a")] set; }

		// Metadata.xml XPath method reference: path="/api/package[@name='com.devexpress.editors.layout']/interface[@name='RowSeparatedContainer']/method[@name='getSeparatorHeight' and count(parameter)=0]"
		int SeparatorHeight { [Register ("getSeparatorHeight", "()I", "GetGetSeparatorHeightHandler:DevExpress.Android.Editors.Layout.IRowSeparatedContainerInvoker, QuaroVan.a")] get; [Register ("setSeparatorHeight", "(I)V", "GetSetSeparatorHeight_IHandler:DevExpress.Android.Editors.Layout.IRowSeparatedContainerInvoker, QuaroVan.a")] set; }

		// Metadata.xml XPath interface reference: path="/api/package[@name='com.devexpress.editors.layout']/interface[@name='RowSeparatedContainer']/class[@name='DefaultImpls']"
		[global::Android.Runtime.Register ("com/devexpress/editors/layout/RowSeparatedContainer$DefaultImpls", DoNotGenerateAcw=true)]
		public sealed class DefaultImpls : global::Java.Lang.Object {

			/// <summary>
			/// Comes from this helper's own peer members, so it points to
			/// RowSeparatedContainer$DefaultImpls, not the Element helper class.
			/// </summary>
			internal static new IntPtr class_ref {
				get {
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			/// <summary>
			/// Returns the single static _members object, so every instance shares its cached
			/// lookups.
			/// </summary>
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get { return _members; }
			}

			/// <summary>
			/// Identifies the Java class behind this binding to the Java.Lang.Object base; the
			/// value is the same handle as class_ref.
			/// </summary>
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			protected override IntPtr ThresholdClass {
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			/// <summary>
			/// The managed side of the pairing held in _members, which is DefaultImpls.
			/// </summary>
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Internal wrapping constructor; the transfer flag tells the base what to do with
			/// ownership of the incoming reference.
			/// </summary>
			internal DefaultImpls (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

			/// <summary>
			/// The class name string must match the Java nested class exactly, since the class
			/// handle and every method lookup depend on it.
			/// </summary>
			static readonly global::Java.Interop.JniPeerMembers _members =  new XAPeerMembers ("com/devexpress/editors/layout/RowSeparatedContainer$DefaultImpls", typeof (DefaultImpls));

			// Metadata.xml XPath method reference: path="/api/package[@name='com.devexpress.editors.layout']/interface[@name='RowSeparatedContainer']/class[@name='DefaultImpls']/method[@name='draw' and count(parameter)=2 and parameter[1][@type='com.devexpress.editors.layout.RowSeparatedContainer'] and parameter[2][@type='android.graphics.Canvas']]"
			[Register ("draw", "(Lcom/devexpress/editors/layout/RowSeparatedContainer;Landroid/graphics/Canvas;)V", "")]
			public static unsafe void Draw (global::DevExpress.Android.Editors.Layout.IRowSeparatedContainer _this, global::Android.Graphics.Canvas canvas)
			{
				// The signature's first parameter is a RowSeparatedContainer, not an Element, so
				// this id names a distinct Java static method from the element helper's draw.
				const string __id = "draw.(Lcom/devexpress/editors/layout/RowSeparatedContainer;Landroid/graphics/Canvas;)V";
				try {
					// One stack slot per Java argument, released when the method returns.
					JniArgumentValue* __args = stackalloc JniArgumentValue [2];
					// A null container becomes IntPtr.Zero; a non-null one must derive from
					// Java.Lang.Object for the cast to succeed.
					__args [0] = new JniArgumentValue (_this == null ? IntPtr.Zero : ((global::Java.Lang.Object) _this).Handle);
					__args [1] = new JniArgumentValue ((canvas == null) ? IntPtr.Zero : ((global::Java.Lang.Object) canvas).Handle);
					// Runs the static void Java method; because of the finally block, both
					// arguments stay reachable even if this call throws.
					_members.StaticMethods.InvokeVoidMethod (__id, __args);
				} finally {
					// Without these calls the wrappers could be collected mid-call once the
					// handles were copied out, leaving Java with stale references.
					global::System.GC.KeepAlive (_this);
					global::System.GC.KeepAlive (canvas);
				}
			}

		}
	}
}
