/*
 * Supplies Android views for a collection view's items and swipe actions, wrapping MAUI elements
 * in DXViewContainer instances. Containers are pooled per DataTemplate: RecycleView moves a
 * container from the visible map, which is keyed by visible index, into its template's free list,
 * and RequestViewByIndex takes from that list before creating new content. EnableView then applies
 * the binding context, enabled state, ripple settings and visual state. Swipe queries look up the
 * visible container at an index and read its SwipeContainer's start or end items. The view, color
 * and size lists skip the items hidden by the last IsSwipeAllowed call for that group.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using DevExpress.Android.CollectionView;
using DevExpress.Android.CollectionView.Core;
using DevExpress.Android.CollectionView.Swipes;
using DevExpress.Maui.Core.Android.Internal;
using DevExpress.Maui.Core.Internal;
using DevExpress.Maui.CollectionView.Internal;
using Java.Lang;
using Microsoft.Maui.Controls;
using View = Android.Views.View;

namespace DevExpress.Maui.CollectionView.Android.Internal {
	public class ViewProvider : Java.Lang.Object, IDXListItemViewProvider, IDXSwipeItemsViewProvider {
		readonly IDXCollectionView collectionView;
		/// <summary>
		/// Free containers per template; the most recently freed one is taken first.
		/// </summary>
		readonly Dictionary<DataTemplate, List<DXViewContainer>> freeTemplatedViewsCache = new Dictionary<DataTemplate, List<DXViewContainer>>();
		/// <summary>
		/// Containers currently shown, keyed by visible index; swipe lookups and Dispose read it.
		/// </summary>
		readonly Dictionary<int, DXViewContainer> visibleViewsCache = new Dictionary<int, DXViewContainer>();
		readonly Context context;

		public int ItemCount => collectionView.ItemCount;
		public bool IsItemsSourceGrouped => collectionView.IsItemsSourceGrouped;
	
		public ViewProvider(Context context, IDXCollectionView collectionView) {
			this.context = context;
			this.collectionView = collectionView;
		}
		public IReadOnlyDictionary<int, DXViewContainer> GetVisibleViews() {
			return visibleViewsCache;
		}
		public int CalculateNodePosition(int itemVisibleIndex) {
			return collectionView.CalculateNodePosition(itemVisibleIndex);
		}
		public int GetStartVisibleIndexInNodeByItem(int itemVisibleIndex) {
			return collectionView.GetStartVisibleIndexInNodeByItem(itemVisibleIndex);
		}
		public int GetEndVisibleIndexInNodeByItem(int itemVisibleIndex) {
			return collectionView.GetEndVisibleIndexInNodeByItem(itemVisibleIndex);
		}
		public int GetStartVisibleIndexInNode(int nodePosition) {
			return collectionView.GetStartVisibleIndexInNode(nodePosition);
		}

		/// <summary>
		/// Refreshes a container for index: binding context from GetInfo(index, true), enabled
		/// state copied from the collection view, ripple settings for non-group rows (ripple only
		/// when the element is enabled), and the Selected or Normal state chosen by view type. The
		/// cast throws if view is not a DXViewContainer.
		/// </summary>
		public void EnableView(View view, int index) {
			var containerView = (DXViewContainer)view;
			var element = containerView.Element;
			element.IsEnabled = collectionView.IsEnabled;
			containerView.Element.BindingContext = collectionView.GetInfo(index, true);
			var itemViewType = collectionView.GetViewTypeByIndex(index);
			if (itemViewType != ItemViewType.Group) {
				containerView.UseRippleEffect = collectionView.UseRippleEffect && element.IsEnabled;
				containerView.RippleColor = collectionView.RippleColor.ToAndroidColor();
				containerView.RippleEffectPosition = collectionView.RippleEffectPosition;
			}
			if (itemViewType == ItemViewType.SelectedItem)
				VisualStateManager.GoToState(element, "Selected");
			else
				VisualStateManager.GoToState(element, "Normal");
		}

		/// <summary>
		/// Returns a container for index, taking the most recently freed one for the index's
		/// template when there is one. A reused container keeps its earlier binding context until
		/// EnableView runs. Otherwise the template content is created, bound with GetInfo(index,
		/// false), parented to the collection view and, when needUpdateState is false, given Normal
		/// and Selected states. Either way the container is recorded as visible at index, replacing
		/// any earlier entry.
		/// </summary>
		public View RequestViewByIndex(int index) {
			var template = collectionView.GetTemplate(index, out var needUpdateState);
			if(freeTemplatedViewsCache.TryGetValue(template, out var freeItemCache)) {
				if(freeItemCache.Count > 0) {
					var freeItem = freeItemCache[freeItemCache.Count - 1];
					freeItemCache.RemoveAt(freeItemCache.Count - 1);
					visibleViewsCache[index] = freeItem;
					return freeItem;
				}
			}
			var contentView = (VisualElement)template.CreateContent();
			contentView.BindingContext = collectionView.GetInfo(index, false);
			contentView.Parent = (Element)collectionView;
			var view = new DXViewContainer(context, contentView, template);
			if (!needUpdateState) {
				VisualStatesHelper.UpdateState(view.Element);
			}
			visibleViewsCache[index] = view;
			return view;
		}

		public View GetViewByIndex(int index) {
			return RequestViewByIndex(index);
		}

		/// <summary>
		/// Non-container views are accepted; a container is accepted only when it was built from
		/// the template that index resolves to now.
		/// </summary>
		public bool CheckView(View view, int index) {
			if(view is not DXViewContainer containerView)
				return true;

			var template = collectionView.GetTemplate(index, out _);
			if(containerView.Template == template)
				return true;
			return false;
		}

		/// <summary>
		/// Pushes a container onto its template's free list, creating the list on first use, and
		/// drops the visible entry for index. Views that are not containers are ignored, and
		/// viewType is not read.
		/// </summary>
		public void RecycleView(View view, int index, int viewType) {
			var containerView = view as DXViewContainer;
			if (containerView != null) {
				if(!freeTemplatedViewsCache.TryGetValue(containerView.Template, out var freeItemCache)) {
					freeItemCache = new List<DXViewContainer>();
					freeTemplatedViewsCache.Add(containerView.Template, freeItemCache);
				}
				freeItemCache.Add(containerView);
				visibleViewsCache.Remove(index);
				containerView.ClearFocus();
			}
		}

		public void UpdateView(View view, int index, int viewType) {
			EnableView(view, index);
		}

		public int GetViewTypeByIndex(int visibleIndex) {
			return (int)collectionView.GetViewTypeByIndex(visibleIndex);
		}

		/// <summary>
		/// Null when nothing is visible at the index or its element is not a SwipeContainer.
		/// </summary>
		internal SwipeContainer GetSwipeContainer(int visibleIndex) {
			if (!visibleViewsCache.TryGetValue(visibleIndex, out var container))
				return null;
			return container.Element as SwipeContainer;
		}

		/// <summary>
		/// Wraps each non-hidden swipe item's MAUI view in a new container: custom items supply
		/// View and default items their InternalView; any other item type gets a container with a
		/// null view. The containers are created on each call and are not pooled.
		/// </summary>
		IList<View> IDXSwipeItemsViewProvider.GetSwipeViews(int visibleIndex, DXSwipeGroup swipeGroup) {
			var result = new List<View>();
			SwipeItemCollection swipeItems = TryGetSwipeItems(visibleIndex, swipeGroup);
			if (swipeItems != null) {
				foreach (SwipeItemBase swipeItem in swipeItems) {
					if (swipeItems.HiddenItems.Contains(swipeItem)) continue;
					Microsoft.Maui.Controls.View itemView = null;
					if (swipeItem is CustomSwipeItem customSwipeItem)
						itemView = customSwipeItem.View;
					else if (swipeItem is SwipeItem defaultSwipeItem)
						itemView = defaultSwipeItem.InternalView;
					var container = new DXViewContainer(context, itemView, default);
					result.Add(container);
				}
			}
			return result;
		}

		/// <summary>
		/// Background colors of the non-hidden items, in the same order as GetSwipeViews, boxed as
		/// Java integers.
		/// </summary>
		IList<Java.Lang.Integer> IDXSwipeItemsViewProvider.GetSwipeViewColors(int visibleIndex, DXSwipeGroup swipeGroup) {
			var result = new List<Java.Lang.Integer>();
			SwipeItemCollection swipeItems = TryGetSwipeItems(visibleIndex, swipeGroup);
			if (swipeItems != null) {
				foreach (SwipeItemBase swipeItem in swipeItems) {
					if (swipeItems.HiddenItems.Contains(swipeItem)) continue;
					result.Add((Java.Lang.Integer)(Java.Lang.Object)(int)swipeItem.ActualAppearance.BackgroundColor.ToAndroidColor());
				}
			}
			return result;
		}

		/// <summary>
		/// Item sizes converted to native units through ToNative(context), in the same order as
		/// GetSwipeViews.
		/// </summary>
		IList<Integer> IDXSwipeItemsViewProvider.GetSwipeViewSizes(int visibleIndex, DXSwipeGroup swipeGroup) {
			var result = new List<Java.Lang.Integer>();
			SwipeItemCollection swipeItems = TryGetSwipeItems(visibleIndex, swipeGroup);
			if(swipeItems != null) {
				foreach(SwipeItemBase swipeItem in swipeItems) {
					if (swipeItems.HiddenItems.Contains(swipeItem)) continue;
					result.Add((Java.Lang.Integer)(Java.Lang.Object)swipeItem.ActualAppearance.Size.ToNative(context));
				}
			}
			return result;
		}

		/// <summary>
		/// Full swipe is off in grid layout or when no swipe container is visible. Otherwise the
		/// group's FullSwipeMode flag decides: a mode with only Start set gives true for the start
		/// group and false for the end group.
		/// </summary>
		Boolean IDXSwipeItemsViewProvider.GetAllowFullSwipe(int visibleIndex, DXSwipeGroup swipeGroup) {
			if (collectionView.IsGridLayout)
				return false.ToNative();

			var container = TryGetSwipeContainer(visibleIndex);
			if (container == null)
				return false.ToNative();

			bool isFullSwiped = false;
			if (swipeGroup == DXSwipeGroup.Start)
				isFullSwiped = container.FullSwipeMode.HasFlag(FullSwipeMode.Start);
			else
				isFullSwiped = container.FullSwipeMode.HasFlag(FullSwipeMode.End);

			return isFullSwiped.ToNative();
		}

		/// <summary>
		/// Nothing to do, because GetSwipeViews builds new containers that are kept in no cache.
		/// </summary>
		void IDXSwipeItemsViewProvider.RecycleViews(int visibleIndex, DXSwipeGroup swipeGroup, IList<View> views) { }

		/// <summary>
		/// Rebuilds the group's hidden list by raising RaiseSwipeItemShowing for each item and
		/// hiding the ones that get false, then allows the swipe if any item is left. For example,
		/// 3 items with 1 hidden gives true and all 3 hidden gives false. Grid layout, no visible
		/// container or a non-swipe element gives false.
		/// </summary>
		Boolean IDXSwipeItemsViewProvider.IsSwipeAllowed(int visibleIndex, DXSwipeGroup swipeGroup) {
			if (!collectionView.IsGridLayout && visibleViewsCache.TryGetValue(visibleIndex, out var containerView)) {
				if (containerView.Element is SwipeContainer swipeContainer) {
					var swipeItems = swipeGroup == DXSwipeGroup.Start ? swipeContainer.StartSwipeItems : swipeContainer.EndSwipeItems;
					swipeItems.HiddenItems.Clear();
					foreach (SwipeItemBase swipeItem in swipeItems) {
						if (!collectionView.RaiseSwipeItemShowing(swipeItem, visibleIndex, swipeGroup == DXSwipeGroup.Start))
							swipeItems.HiddenItems.Add(swipeItem);
					}
					return (swipeItems.Count > swipeItems.HiddenItems.Count).ToNative();
				}
			}
			return false.ToNative();
		}

		SwipeItemCollection TryGetSwipeItems(int visibleIndex, DXSwipeGroup swipeGroup) {
			SwipeContainer container = TryGetSwipeContainer(visibleIndex);
			if (container == null)
				return null;
			return swipeGroup == DXSwipeGroup.Start ? container.StartSwipeItems : container.EndSwipeItems;
		}

		SwipeContainer TryGetSwipeContainer(int visibleIndex) {
			if (!visibleViewsCache.TryGetValue(visibleIndex, out var container))
				return null;
			return container.Element as SwipeContainer;
		}

		/// <summary>
		/// When disposing, disposes pooled and visible containers and empties both caches before
		/// the base Java object is disposed.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if(disposing) {
				foreach(var freeCache in freeTemplatedViewsCache) {
					foreach(var freeItem in freeCache.Value) {
						freeItem.Dispose();
					}
					freeCache.Value.Clear();
				}
				foreach(var visibleView in visibleViewsCache.Values)
					visibleView.Dispose();
				freeTemplatedViewsCache.Clear();
				visibleViewsCache.Clear();
			}
			base.Dispose(disposing);
		}

		internal ElementViewInfo TestGetInfo(int index) {
			return (collectionView.GetInfo(index, false) as ElementViewInfo);
		}
	}
	/// <summary>
	/// Horizontal maps to Horizontal, and every other value maps to Vertical.
	/// </summary>
	public static class TypeExtensions {
		public static DXLOrientation ToNative(this LayoutOrientation layoutOrientation) {
			return layoutOrientation == LayoutOrientation.Horizontal ? DXLOrientation.Horizontal : DXLOrientation.Vertical;
		}
	}
}
