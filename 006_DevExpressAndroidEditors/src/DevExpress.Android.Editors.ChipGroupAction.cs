using Android.Runtime;

namespace DevExpress.Android.Editors {
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.devexpress.editors']/interface[@name='ChipGroupAction']"
	[Register ("com/devexpress/editors/ChipGroupAction", "", "DevExpress.Android.Editors.IChipGroupActionInvoker")]
	public interface IChipGroupAction : global::Android.Runtime.IJavaObject, global::Java.Interop.IJavaPeerable {

		// Metadata.xml XPath method reference: path="/api/package[@name='com.devexpress.editors']/interface[@name='ChipGroupAction']/method[@name='onLayoutChanged' and count(parameter)=0]"
		[Register ("onLayoutChanged", "()V", "GetOnLayoutChangedHandler:DevExpress.Android.Editors.IChipGroupActionInvoker, QuaroVan.a")]
		void OnLayoutChanged ();
	}
}
