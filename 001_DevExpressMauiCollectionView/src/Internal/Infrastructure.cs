/*
 * Helpers for the collection view: a recursive walk over logical children, a default flag, a
 * wrapper that merges requests to the native view into one dispatched pass, and a helper that
 * ensures Normal and Selected visual states exist. NativeViewWrapper records each request as a
 * flag and schedules at most one dispatcher callback at a time. BeginUpdate and EndUpdate suppress
 * scheduling, and EndUpdate then schedules once for everything recorded meanwhile.
 */
using System;
using Microsoft.Maui.Controls;
namespace DevExpress.Maui.CollectionView.Internal {
	class ElementTree {
		[Obsolete]
		public static void IterateOverVisualElements(VisualElement root, Action<VisualElement> action) {
			if(root == null)
				return;
			if(action != null)
				action(root);
			for(int i = 0; i < root.LogicalChildren.Count; i++)
				if(root.LogicalChildren[i] is VisualElement vChild)
					IterateOverVisualElements(vChild, action);
		}
	}
	static class DXCollectionViewInitializer {
		internal static bool AllowCascadeUpdateDefaultValue = true;
	}
	class NativeViewWrapper {
		internal INativeCollectionView RealView => view;
		readonly Microsoft.Maui.Dispatching.IDispatcher dispatcher;

		readonly INativeCollectionView view;
		readonly Action beforeUpdating;
		readonly DevExpress.Maui.Core.Internal.Locker invalidateLocker = new DevExpress.Maui.Core.Internal.Locker();
		/// <summary>
		/// True while a dispatched pass is pending, so later requests only set their flags.
		/// </summary>
		bool invalidate;
		bool disposed;

		bool rebuild;
		bool updateItems;
		bool scrollTo;
		int scrollToValue;
		bool hideSwipeItems;
		bool animateSwipeClosing;

		public NativeViewWrapper(Microsoft.Maui.Dispatching.IDispatcher dispatcher, INativeCollectionView view, Action beforeUpdating) {
			this.dispatcher = dispatcher;
			this.view = view;
			this.beforeUpdating = beforeUpdating;
		}

		public void BeginUpdate() {
			invalidateLocker.Lock();
		}
		public void EndUpdate() {
			invalidateLocker.Unlock();
			InvalidateCore();
		}

		public void Dispose() {
			disposed = true;
		}

		/// <summary>
		/// Runs pending requests in a fixed order: rebuild, item update, scroll, then swipe hide. A
		/// rebuild drops a pending item update, and beforeUpdating runs once before either of them.
		/// While locked or disposed it returns at once and leaves the flags set for a later pass.
		/// </summary>
		void DoInvalidate() {
			if(IsDisposed() || invalidateLocker) return;
			if(rebuild) {
				updateItems = false;
			}
			if(rebuild || updateItems) {
				beforeUpdating?.Invoke();
			}
			RunIfSet(ref rebuild, () => view.Rebuild());
			RunIfSet(ref updateItems, () => view.UpdateItems());
			RunIfSet(ref scrollTo, () => view.ScrollTo(scrollToValue));
			RunIfSet(ref hideSwipeItems, () => view.HideSwipeItems(animateSwipeClosing));
		}

		void Invalidate(ref bool flag) {
			flag = true;
			InvalidateCore();
		}

		/// <summary>
		/// If Dispatch returns false, the pending marker is reset so the next request can schedule
		/// again; flags stay set.
		/// </summary>
		void InvalidateCore() {
			if(invalidate || invalidateLocker) return;
			invalidate = true;
			if(!dispatcher.Dispatch(() => {
				DoInvalidate();
				invalidate = false;
			})) {
				invalidate = false;
			}
		}

		public void Rebuild() => Invalidate(ref rebuild);
		public void UpdateItems() => Invalidate(ref updateItems);
		public void ScrollTo(int index) {
			scrollToValue = index;
			Invalidate(ref scrollTo);
		}
		/// <summary>
		/// Runs pending requests at once, unless locked or disposed, before the native move starts.
		/// </summary>
		public void MoveItem(int fromVisibleIndex, int toVisibleIndex, Action updateDataSource, Action completeAction, bool animate) {
			DoInvalidate();
			view.MoveItem(fromVisibleIndex, toVisibleIndex, updateDataSource, completeAction, animate);
		}
		public void HideSwipeItems(bool animated = true) {
			animateSwipeClosing = animated;
			Invalidate(ref hideSwipeItems);
		}

		bool IsDisposed() => disposed || view.IsDisposed();

		/// <summary>
		/// Clears the flag whether or not it was set.
		/// </summary>
		static internal void RunIfSet(ref bool flag, Action action) {
			if(flag)
				action();
			flag = false;
		}
	}
	public class VisualStatesHelper {
		public const string NormalStateName = "Normal";
		public const string SelectedStateName = "Selected";

		/// <summary>
		/// Scans the element's groups for states named Normal and Selected. If either is missing,
		/// it sets a new group list on the element that holds a single group containing only the
		/// missing states.
		/// </summary>
		public static void UpdateState(VisualElement element) {
			bool hasNormalState = false;
			bool hasSelectedState = false;
			var groups = VisualStateManager.GetVisualStateGroups(element);
			if(groups != null) {
				foreach(var group in groups) {
					foreach(var state in group.States) {
						hasNormalState |= state.Name == NormalStateName;
						hasSelectedState |= state.Name == SelectedStateName;
					}
					// Stops scanning once both names have been found.
					if(hasNormalState && hasSelectedState) break;
				}
			}

			if(!hasNormalState || !hasSelectedState) {
				var newGroups = new VisualStateGroupList(true);
				var newGroup = new VisualStateGroup() { TargetType = element.GetType() };
				if(!hasNormalState)
					newGroup.States.Add(new VisualState() { Name = NormalStateName });
				if(!hasSelectedState) {
					var selectedState = new VisualState() { Name = SelectedStateName };
					newGroup.States.Add(selectedState);
				}
				newGroups.Add(newGroup);
				VisualStateManager.SetVisualStateGroups(element, newGroups);
			}
		}
	}
}
