using System.Collections.Generic;
using Microsoft.Maui.Controls;

namespace DevExpress.Maui.Editors.Internal {
	/// <summary>
	/// A layout of named parts. A registered view property shows its value as the part of the
	/// same name, and UpdateView puts any view in (or, given null, takes it out of) a named part;
	/// every part is a child of the layout.
	/// </summary>
	internal abstract class FormItemLayoutBase : Layout {
		readonly Dictionary<string, BindableProperty> viewProperties = new Dictionary<string, BindableProperty>();
		readonly Dictionary<string, View> views = new Dictionary<string, View>();

		/// <summary>
		/// While set, putting a view in or out of a part does not invalidate the measure by
		/// itself; the derived layout invalidates where its parts' sizes change.
		/// </summary>
		protected bool DisableLayout { get; set; }

		protected void RegisterViewProperty(BindableProperty property) {
			viewProperties[property.PropertyName] = property;
			UpdateView(property.PropertyName, (View)GetValue(property));
		}
		protected View GetView(string name) {
			return views.TryGetValue(name, out View view) ? view : null;
		}
		protected void UpdateView(string name, View view) {
			View oldView = GetView(name);
			if(oldView == view)
				return;
			if(oldView != null) {
				Children.Remove(oldView);
				views.Remove(name);
			}
			if(view != null) {
				Children.Add(view);
				views[name] = view;
			}
			if(!DisableLayout)
				InvalidateMeasure();
		}
		protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null) {
			base.OnPropertyChanged(propertyName);
			if(propertyName != null && viewProperties.TryGetValue(propertyName, out BindableProperty property))
				UpdateView(propertyName, (View)GetValue(property));
		}
	}
}
