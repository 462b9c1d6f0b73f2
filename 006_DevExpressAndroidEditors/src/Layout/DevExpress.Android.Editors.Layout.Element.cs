/*
 * Exposes the Java layout element contract to .NET code. Through it, managed code can read an
 * element's bounds, baseline, size requests, margin, padding and measured size, switch its
 * visibility, gravity and background, and run its measure, layout and draw passes. Each accessor
 * and method carries a Register attribute that binds it to a Java method name and JNI signature.
 * For calls that arrive from Java, the attribute also names the handler on the invoker type. The
 * nested DefaultImpls class wraps a static Java draw routine that takes the element as an explicit
 * first argument. A managed implementation of Draw can hand its work to that routine.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace DevExpress.Android.Editors.Layout
{
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.devexpress.editors.layout']/interface[@name='Element']"
	[Register ("com/devexpress/editors/layout/Element", "", "DevExpress.Android.Editors.Layout.IElementInvoker")]
	public interface IElement : global::Android.Runtime.IJavaObject, global::Java.Interop.IJavaPeerable {

		// Metadata.xml XPath method reference: path="/api/package[@name='com.devexpress.editors.layout']/interface[@name='Element']/method[@name='getBackgroundDrawable' and count(parameter)=0]"
		global::Android.Graphics.Drawables.Drawable BackgroundDrawable { [Register ("getBackgroundDrawable", "()Landroid/graphics/drawable/Drawable;", "GetGetBackgroundDrawableHandler:DevExpress.Android.Editors.Layout.IElementInvoker, QuaroVan.a")] get; [Register ("setBackgroundDrawable", "(Landroid/graphics/drawable/Drawable;)V", "GetSetBackgroundDrawable_Landroid_graphics_drawable_Drawable_Handler:DevExpress.Android.Editors.Layout.IElementInvoker, QuaroVan.a")] set; }

		// Metadata.xml XPath method reference: path="/api/package[@name='com.devexpress.editors.layout']/interface[@name='Element']/method[@name='getBaseline' and count(parameter)=0]"
		int Baseline { [Register ("getBaseline", "()I", "GetGetBaselineHandler:DevExpress.Android.Editors.Layout.IElementInvoker, QuaroVan.a")] get; }

		// Metadata.xml XPath method reference: path="/api/package[@name='com.devexpress.editors.layout']/interface[@name='Element']/method[@name='getBounds' and count(parameter)=0]"
		global::Android.Graphics.Rect Bounds {
			// Only a getter is registered, so Bounds can't be assigned through this interface;
			// callers who want to change placement go through Layout instead.
			[Register ("getBounds", "()Landroid/graphics/Rect;", "GetGetBoundsHandler:DevExpress.Android.Editors.Layout.IElementInvoker, QuaroVan.a")]
			get;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.devexpress.editors.layout']/interface[@name='Element']/method[@name='getGravity' and count(parameter)=0]"
		int Gravity { [Register ("getGravity", "()I", "GetGetGravityHandler:DevExpress.Android.Editors.Layout.IElementInvoker, QuaroVan.a")] get; [Register ("setGravity", "(I)V", "GetSetGravity_IHandler:DevExpress.Android.Editors.Layout.IElementInvoker, QuaroVan.a")] set; }

		// Metadata.xml XPath method reference: path="/api/package[@name='com.devexpress.editors.layout']/interface[@name='Element']/method[@name='getHeightRequest' and count(parameter)=0]"
		global::DevExpress.Android.Editors.Layout.SizeDefinition HeightRequest {
			// HeightRequest is read-only here and comes back as a SizeDefinition wrapper, not a
			// raw pixel count.
			[Register ("getHeightRequest", "()Lcom/devexpress/editors/layout/SizeDefinition;", "GetGetHeightRequestHandler:DevExpress.Android.Editors.Layout.IElementInvoker, QuaroVan.a")]
			get;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.devexpress.editors.layout']/interface[@name='Element']/method[@name='getId' and count(parameter)=0]"
		string Id {
			// The Java string result reaches callers as a .NET string.
			[Register ("getId", "()Ljava/lang/String;", "GetGetIdHandler:DevExpress.Android.Editors.Layout.IElementInvoker, QuaroVan.a")]
			get;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.devexpress.editors.layout']/interface[@name='Element']/method[@name='getMargin' and count(parameter)=0]"
		global::DevExpress.Android.Editors.Model.Thickness Margin {
			// Margin and Padding both return the same Thickness model type and have no setter on
			// this interface.
			[Register ("getMargin", "()Lcom/devexpress/editors/model/Thickness;", "GetGetMarginHandler:DevExpress.Android.Editors.Layout.IElementInvoker, QuaroVan.a")]
			get;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.devexpress.editors.layout']/interface[@name='Element']/method[@name='getMeasuredSize' and count(parameter)=0]"
		global::Android.Util.Size MeasuredSize {
			// MeasuredSize is typed as android.util.Size and has no setter here, so Measure is the
			// only member in this contract that takes sizing input.
			[Register ("getMeasuredSize", "()Landroid/util/Size;", "GetGetMeasuredSizeHandler:DevExpress.Android.Editors.Layout.IElementInvoker, QuaroVan.a")]
			get;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.devexpress.editors.layout']/interface[@name='Element']/method[@name='getPadding' and count(parameter)=0]"
		global::DevExpress.Android.Editors.Model.Thickness Padding {
			// Read-only, like Margin; both come back as Thickness wrappers.
			[Register ("getPadding", "()Lcom/devexpress/editors/model/Thickness;", "GetGetPaddingHandler:DevExpress.Android.Editors.Layout.IElementInvoker, QuaroVan.a")]
			get;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.devexpress.editors.layout']/interface[@name='Element']/method[@name='isVisible' and count(parameter)=0]"
		bool Visible { [Register ("isVisible", "()Z", "GetIsVisibleHandler:DevExpress.Android.Editors.Layout.IElementInvoker, QuaroVan.a")] get; [Register ("setVisible", "(Z)V", "GetSetVisible_ZHandler:DevExpress.Android.Editors.Layout.IElementInvoker, QuaroVan.a")] set; }

		// Metadata.xml XPath method reference: path="/api/package[@name='com.devexpress.editors.layout']/interface[@name='Element']/method[@name='getWidthRequest' and count(parameter)=0]"
		global::DevExpress.Android.Editors.Layout.SizeDefinition WidthRequest {
			// WidthRequest mirrors HeightRequest: getter only, typed as SizeDefinition.
			[Register ("getWidthRequest", "()Lcom/devexpress/editors/layout/SizeDefinition;", "GetGetWidthRequestHandler:DevExpress.Android.Editors.Layout.IElementInvoker, QuaroVan.a")]
			get;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.devexpress.editors.layout']/interface[@name='Element']/method[@name='draw' and count(parameter)=1 and parameter[1][@type='android.graphics.Canvas']]"
		[Register ("draw", "(Landroid/graphics/Canvas;)V", "GetDraw_Landroid_graphics_Canvas_Handler:DevExpress.Android.Editors.Layout.IElementInvoker, QuaroVan.a")]
		void Draw (global::Android.Graphics.Canvas canvas);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.devexpress.editors.layout']/interface[@name='Element']/method[@name='layout' and count(parameter)=4 and parameter[1][@type='int'] and parameter[2][@type='int'] and parameter[3][@type='int'] and parameter[4][@type='int']]"
		[Register ("layout", "(IIII)V", "GetLayout_IIIIHandler:DevExpress.Android.Editors.Layout.IElementInvoker, QuaroVan.a")]
		void Layout (int left, int top, int right, int bottom);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.devexpress.editors.layout']/interface[@name='Element']/method[@name='measure' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='int']]"
		[Register ("measure", "(II)V", "GetMeasure_IIHandler:DevExpress.Android.Editors.Layout.IElementInvoker, QuaroVan.a")]
		void Measure (int widthSpec, int heightSpec);

		// Metadata.xml XPath interface reference: path="/api/package[@name='com.devexpress.editors.layout']/interface[@name='Element']/class[@name='DefaultImpls']"
		[global::Android.Runtime.Register ("com/devexpress/editors/layout/Element$DefaultImpls", DoNotGenerateAcw=true)]
		public sealed class DefaultImpls : global::Java.Lang.Object {

			/// <summary>
			/// Gives the JNI class handle for Element$DefaultImpls, read from the shared peer
			/// members; the new modifier hides any inherited member with the same name.
			/// </summary>
			internal static new IntPtr class_ref {
				get {
					// Reading this touches _members, and static field initializers always run
					// before any static member is used, so the field's position lower in the class
					// doesn't matter.
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				// Every instance returns the one static _members object, so JNI class and method
				// lookups are shared across instances.
				get { return _members; }
			}

			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			protected override IntPtr ThresholdClass {
				// Tells the Java.Lang.Object base which Java class this binding stands for, using
				// the same handle that class_ref returns.
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			protected override global::System.Type ThresholdType {
				// ManagedPeerType is DefaultImpls itself, the type that was passed when _members
				// was built.
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Wraps an existing Java reference; transfer decides whether the base takes over,
			/// releases or leaves that reference. It is internal, so only this assembly creates
			/// wrappers directly.
			/// </summary>
			internal DefaultImpls (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

			/// <summary>
			/// Pairs the JNI class name with this managed type; every static call below looks up
			/// its method through this object by the id string it passes.
			/// </summary>
			static readonly global::Java.Interop.JniPeerMembers _members =  new XAPeerMembers ("com/devexpress/editors/layout/Element$DefaultImpls", typeof (DefaultImpls));

			// Metadata.xml XPath method reference: path="/api/package[@name='com.devexpress.editors.layout']/interface[@name='Element']/class[@name='DefaultImpls']/method[@name='draw' and count(parameter)=2 and parameter[1][@type='com.devexpress.editors.layout.Element'] and parameter[2][@type='android.graphics.Canvas']]"
			[Register ("draw", "(Lcom/devexpress/editors/layout/Element;Landroid/graphics/Canvas;)V", "")]
			public static unsafe void Draw (global::DevExpress.Android.Editors.Layout.IElement _this, global::Android.Graphics.Canvas canvas)
			{
				// The id joins the Java method name and its JNI signature with a dot: a static
				// method taking an Element and a Canvas and returning void. Both halves must match
				// the Java side exactly for the lookup to succeed.
				const string __id = "draw.(Lcom/devexpress/editors/layout/Element;Landroid/graphics/Canvas;)V";
				try {
					// Two argument slots go on the stack, one per Java parameter, so no heap
					// memory is used; the unsafe modifier on the method is what allows stackalloc.
					JniArgumentValue* __args = stackalloc JniArgumentValue [2];
					// A null element becomes IntPtr.Zero, which Java sees as null. A non-null
					// value must derive from Java.Lang.Object, or the explicit cast throws
					// InvalidCastException before any JNI call.
					__args [0] = new JniArgumentValue (_this == null ? IntPtr.Zero : ((global::Java.Lang.Object) _this).Handle);
					__args [1] = new JniArgumentValue ((canvas == null) ? IntPtr.Zero : ((global::Java.Lang.Object) canvas).Handle);
					// Any exception from this call still runs the finally block below before it
					// propagates.
					_members.StaticMethods.InvokeVoidMethod (__id, __args);
				} finally {
					// Holds both wrappers reachable until the Java call returns, so they can't be
					// collected while their raw handles are still being passed.
					global::System.GC.KeepAlive (_this);
					global::System.GC.KeepAlive (canvas);
				}
			}

		}

	}
}
