/*
 * Exposes the Java swipe-view listener interface to .NET with XML-doc warnings turned off; its
 * single callback reports a tap within a swipe group.
 */
#pragma warning disable 1591

namespace DevExpress.Android.CollectionView.Swipes {
	[global::Android.Runtime.RegisterAttribute("com/devexpress/dxlistview/swipes/SwipeViewListener", "", "DevExpress.Android.CollectionView.Swipes.ISwipeViewListenerInvoker")]
	public interface ISwipeViewListener : global::Android.Runtime.IJavaObject {
		/// <summary>
		/// The JNI signature "(II...)V" means two int arguments, then a DXSwipeGroup, with a void
		/// return.
		/// </summary>
		[global::Android.Runtime.RegisterAttribute("swipeItemTap", "(IILcom/devexpress/dxlistview/swipes/DXSwipeGroup;)V", "GetSwipeItemTap_IILcom_devexpress_dxlistview_swipes_DXSwipeGroup_Handler:DevExpress.Android.CollectionView.Swipes.ISwipeViewListenerInvoker, ZenbeDor.a")]
		void SwipeItemTap (int p0, int p1, global::DevExpress.Android.CollectionView.Swipes.DXSwipeGroup p2);
	}
}
