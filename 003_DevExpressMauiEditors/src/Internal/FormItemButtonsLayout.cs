/*
 * Holds two child views, Content and Button, keeping each in Children as its property changes.
 * FormItemButtonsLayoutManager measures and places them. Spacing defaults to 8, and a change to it
 * only invalidates the measure.
 */
using DevExpress.Maui.Core.Internal;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Layouts;

namespace DevExpress.Maui.Editors.Internal {
	/// <summary>
	/// Content with a button after it, Spacing apart (see FormItemButtonsLayoutManager).
	/// </summary>
	internal class FormItemButtonsLayout : Layout {
		public static readonly BindableProperty ContentProperty;
		public static readonly BindableProperty ButtonProperty;
		public static readonly BindableProperty SpacingProperty;

		static FormItemButtonsLayout() {
			var registrar = new BPRegistrar<FormItemButtonsLayout>();
			ContentProperty = registrar.Create<View>(nameof(Content), null, (x, ov, nv) => x.ReplaceChild(ov, nv));
			ButtonProperty = registrar.Create<View>(nameof(Button), null, (x, ov, nv) => x.ReplaceChild(ov, nv));
			SpacingProperty = registrar.Create(nameof(Spacing), 8d, (x, _, _) => x.InvalidateMeasure());
		}

		public View Content {
			get { return (View)GetValue(ContentProperty); }
			set { SetValue(ContentProperty, value); }
		}
		public View Button {
			get { return (View)GetValue(ButtonProperty); }
			set { SetValue(ButtonProperty, value); }
		}
		public double Spacing {
			get { return (double)GetValue(SpacingProperty); }
			set { SetValue(SpacingProperty, value); }
		}

		protected override ILayoutManager CreateLayoutManager() {
			return new FormItemButtonsLayoutManager(this);
		}
		/// <summary>
		/// The old view leaves Children before the new one joins, and a null on either side skips
		/// that step. A replaced view is appended at the end, so Children follows the order of
		/// assignment.
		/// </summary>
		void ReplaceChild(View oldView, View newView) {
			if(oldView != null)
				Children.Remove(oldView);
			if(newView != null)
				Children.Add(newView);
		}
	}
}
