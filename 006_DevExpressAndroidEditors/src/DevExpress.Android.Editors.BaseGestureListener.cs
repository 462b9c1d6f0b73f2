using Android.Runtime;

namespace DevExpress.Android.Editors {
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.devexpress.editors']/interface[@name='BaseGestureListener']"
	[Register ("com/devexpress/editors/BaseGestureListener", "", "DevExpress.Android.Editors.IBaseGestureListenerInvoker")]
	public interface IBaseGestureListener : global::Android.Runtime.IJavaObject, global::Java.Interop.IJavaPeerable {

		// Metadata.xml XPath method reference: path="/api/package[@name='com.devexpress.editors']/interface[@name='BaseGestureListener']/method[@name='onDoubleTap' and count(parameter)=0]"
		[Register ("onDoubleTap", "()Z", "GetOnDoubleTapHandler:DevExpress.Android.Editors.IBaseGestureListenerInvoker, QuaroVan.a")]
		bool OnDoubleTap ();

		// Metadata.xml XPath method reference: path="/api/package[@name='com.devexpress.editors']/interface[@name='BaseGestureListener']/method[@name='onLongPress' and count(parameter)=0]"
		[Register ("onLongPress", "()Z", "GetOnLongPressHandler:DevExpress.Android.Editors.IBaseGestureListenerInvoker, QuaroVan.a")]
		bool OnLongPress ();

		// Metadata.xml XPath method reference: path="/api/package[@name='com.devexpress.editors']/interface[@name='BaseGestureListener']/method[@name='onSingleTapUp' and count(parameter)=0]"
		[Register ("onSingleTapUp", "()Z", "GetOnSingleTapUpHandler:DevExpress.Android.Editors.IBaseGestureListenerInvoker, QuaroVan.a")]
		bool OnSingleTapUp ();
	}

}
