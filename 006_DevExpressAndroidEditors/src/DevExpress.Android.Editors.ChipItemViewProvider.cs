using Android.Runtime;

namespace DevExpress.Android.Editors {
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.devexpress.editors']/interface[@name='ChipItemViewProvider']"
	[Register ("com/devexpress/editors/ChipItemViewProvider", "", "DevExpress.Android.Editors.IChipItemViewProviderInvoker")]
	public interface IChipItemViewProvider : global::Android.Runtime.IJavaObject, global::Java.Interop.IJavaPeerable {

		// Metadata.xml XPath method reference: path="/api/package[@name='com.devexpress.editors']/interface[@name='ChipItemViewProvider']/method[@name='getItemCount' and count(parameter)=0]"
		int ItemCount { [Register ("getItemCount", "()I", "GetGetItemCountHandler:DevExpress.Android.Editors.IChipItemViewProviderInvoker, QuaroVan.a")] get; }

		// Metadata.xml XPath method reference: path="/api/package[@name='com.devexpress.editors']/interface[@name='ChipItemViewProvider']/method[@name='getViewByIndex' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("getViewByIndex", "(I)Landroid/view/View;", "GetGetViewByIndex_IHandler:DevExpress.Android.Editors.IChipItemViewProviderInvoker, QuaroVan.a")]
		global::Android.Views.View GetViewByIndex (int index);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.devexpress.editors']/interface[@name='ChipItemViewProvider']/method[@name='getViewTypeByIndex' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("getViewTypeByIndex", "(I)Lcom/devexpress/editors/ChipItemsProviderViewType;", "GetGetViewTypeByIndex_IHandler:DevExpress.Android.Editors.IChipItemViewProviderInvoker, QuaroVan.a")]
		global::DevExpress.Android.Editors.ChipItemsProviderViewType GetViewTypeByIndex (int index);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.devexpress.editors']/interface[@name='ChipItemViewProvider']/method[@name='recycleView' and count(parameter)=3 and parameter[1][@type='android.view.View'] and parameter[2][@type='int'] and parameter[3][@type='int']]"
		[Register ("recycleView", "(Landroid/view/View;II)V", "GetRecycleView_Landroid_view_View_IIHandler:DevExpress.Android.Editors.IChipItemViewProviderInvoker, QuaroVan.a")]
		void RecycleView (global::Android.Views.View view, int index, int viewType);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.devexpress.editors']/interface[@name='ChipItemViewProvider']/method[@name='updateView' and count(parameter)=2 and parameter[1][@type='android.view.View'] and parameter[2][@type='int']]"
		[Register ("updateView", "(Landroid/view/View;I)V", "GetUpdateView_Landroid_view_View_IHandler:DevExpress.Android.Editors.IChipItemViewProviderInvoker, QuaroVan.a")]
		void UpdateView (global::Android.Views.View view, int index);
	}
}
