/*
 * Declares a color-swatch picker with two bindable properties created in the static constructor.
 * ItemsSource is read as a plain IEnumerable, and SelectedColor binds two-way so a picked color
 * flows back to its source. Neither property has a change callback here, so setting one triggers
 * no code in this class.
 */
using System.Collections;
using DevExpress.Maui.Core.Internal;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace DevExpress.Maui.Editors {
	/// <summary>
	/// A row of color swatches from ItemsSource; SelectedColor is the picked one.
	/// </summary>
	public class DXColorSelector : View {
		public static readonly BindableProperty ItemsSourceProperty;
		public static readonly BindableProperty SelectedColorProperty;

		static DXColorSelector() {
			var registrar = new BPRegistrar<DXColorSelector>();
			ItemsSourceProperty = registrar.Create<IEnumerable>(nameof(ItemsSource));
			SelectedColorProperty = registrar.Create<Color>(nameof(SelectedColor), mode: BindingMode.TwoWay);
		}

		public IEnumerable ItemsSource {
			get { return (IEnumerable)GetValue(ItemsSourceProperty); }
			set { SetValue(ItemsSourceProperty, value); }
		}
		public Color SelectedColor {
			get { return (Color)GetValue(SelectedColorProperty); }
			set { SetValue(SelectedColorProperty, value); }
		}
	}
}
