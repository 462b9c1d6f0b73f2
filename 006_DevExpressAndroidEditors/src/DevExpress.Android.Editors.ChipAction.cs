using Android.Runtime;

namespace DevExpress.Android.Editors {
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.devexpress.editors']/interface[@name='ChipAction']"
	[Register ("com/devexpress/editors/ChipAction", "", "DevExpress.Android.Editors.IChipActionInvoker")]
	public interface IChipAction : global::DevExpress.Android.Editors.IBaseGestureListener, global::Android.Runtime.IJavaObject, global::Java.Interop.IJavaPeerable {

		// Metadata.xml XPath method reference: path="/api/package[@name='com.devexpress.editors']/interface[@name='ChipAction']/method[@name='onCloseIconTap' and count(parameter)=0]"
		[Register ("onCloseIconTap", "()Z", "GetOnCloseIconTapHandler:DevExpress.Android.Editors.IChipActionInvoker, QuaroVan.a")]
		bool OnCloseIconTap ();

		// Metadata.xml XPath method reference: path="/api/package[@name='com.devexpress.editors']/interface[@name='ChipAction']/method[@name='onLayoutChanged' and count(parameter)=0]"
		[Register ("onLayoutChanged", "()V", "GetOnLayoutChangedHandler:DevExpress.Android.Editors.IChipActionInvoker, QuaroVan.a")]
		void OnLayoutChanged ();

		// Metadata.xml XPath method reference: path="/api/package[@name='com.devexpress.editors']/interface[@name='ChipAction']/method[@name='onSingleTapConfirmed' and count(parameter)=0]"
		[Register ("onSingleTapConfirmed", "()Z", "GetOnSingleTapConfirmedHandler:DevExpress.Android.Editors.IChipActionInvoker, QuaroVan.a")]
		bool OnSingleTapConfirmed ();
	}

}
