/*
 * Exposes the Java recycle-listener interface to .NET with XML-doc warnings turned off; Java calls
 * reach implementations through the named invoker type.
 */
#pragma warning disable 1591

namespace DevExpress.Android.CollectionView.Swipes {
	[global::Android.Runtime.RegisterAttribute("com/devexpress/dxlistview/swipes/RecycleListener", "", "DevExpress.Android.CollectionView.Swipes.IRecycleListenerInvoker")]
	public interface IRecycleListener : global::Android.Runtime.IJavaObject {
		/// <summary>
		/// The JNI signature takes one LayoutElement argument and returns void, and the connector
		/// string names the handler that routes the call.
		/// </summary>
		[global::Android.Runtime.RegisterAttribute("recycleItem", "(Lcom/devexpress/dxlistview/layouts/LayoutElement;)V", "GetRecycleItem_Lcom_devexpress_dxlistview_layouts_LayoutElement_Handler:DevExpress.Android.CollectionView.Swipes.IRecycleListenerInvoker, ZenbeDor.a")]
		void RecycleItem (global::DevExpress.Android.CollectionView.Layouts.LayoutElement item);
	}
}
