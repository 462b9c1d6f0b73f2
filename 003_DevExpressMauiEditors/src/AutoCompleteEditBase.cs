/*
 * AutoCompleteTokenEdit keeps DisplayText in step with its selection: a new SelectedItems value, a
 * reset by ClearEditValue and a change of items each end in UpdateDisplayText, which asks the data
 * provider made in the constructor for the text.
 */
using System.Collections;
using DevExpress.Maui.Core.Internal;
using DevExpress.Maui.Editors.Internal;
using Microsoft.Maui.Controls;

namespace DevExpress.Maui.Editors {
	public abstract class AutoCompleteEditBase : ItemsEditBase {
	}

	/// <summary>
	/// Picks several items, shown as tokens. The box's text is the first token's display text.
	/// </summary>
	public class AutoCompleteTokenEdit : AutoCompleteEditBase {
		public static readonly BindableProperty SelectedItemsProperty;

		static AutoCompleteTokenEdit() {
			var registrar = new BPRegistrar<AutoCompleteTokenEdit>();
			SelectedItemsProperty = registrar.Create<IList>(nameof(SelectedItems), null, (x, _, _) => x.UpdateDisplayText(), mode: BindingMode.TwoWay);
		}

		readonly AutoCompleteTokenEditDataProvider dataProvider;

		public AutoCompleteTokenEdit() {
			dataProvider = new AutoCompleteTokenEditDataProvider(this);
		}

		public IList SelectedItems {
			get { return (IList)GetValue(SelectedItemsProperty); }
			set { SetValue(SelectedItemsProperty, value); }
		}

		/// <summary>
		/// Null and an empty list both count as nothing to clear.
		/// </summary>
		internal override bool HasValueToClear { get { return SelectedItems != null && SelectedItems.Count > 0; } }
		internal override void ClearEditValue() {
			// Assigning null goes through the property's changed callback, so DisplayText is
			// recomputed as well.
			SelectedItems = null;
		}

		protected override void OnItemsChanged() {
			base.OnItemsChanged();
			UpdateDisplayText();
		}
		void UpdateDisplayText() {
			DisplayText = dataProvider.RequestDisplayText();
		}
	}
}
