/*
 * Turns a content view into a tappable form row and fills it from properties. FormItemBase acts as
 * a button whose click runs TapCommand only while AllowTap and IsEnabled are set and the command
 * can execute. FormItem creates one FormItemLayout per instance and makes it the Content. Its
 * property-changed callbacks then push the image, the inline content and the spacing into that
 * layout.
 */
using System.Windows.Input;
using DevExpress.Maui.Core.Internal;
using DevExpress.Maui.Editors.Internal;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace DevExpress.Maui.Editors {
	/// <summary>
	/// A row of a form that can be tapped: while AllowTap is set, a tap (IButton.Clicked) runs
	/// TapCommand.
	/// </summary>
	public abstract class FormItemBase : ContentView, IButton {
		public static readonly BindableProperty AllowTapProperty;
		public static readonly BindableProperty TapCommandProperty;

		static FormItemBase() {
			var registrar = new BPRegistrar<FormItemBase>();
			// AllowTap starts false, so a tap does nothing until it is set.
			AllowTapProperty = registrar.Create(nameof(AllowTap), false);
			TapCommandProperty = registrar.Create<ICommand>(nameof(TapCommand));
		}

		public bool AllowTap {
			get { return (bool)GetValue(AllowTapProperty); }
			set { SetValue(AllowTapProperty, value); }
		}
		public ICommand TapCommand {
			get { return (ICommand)GetValue(TapCommandProperty); }
			set { SetValue(TapCommandProperty, value); }
		}

		/// <summary>
		/// The item reports no stroke color and zero stroke thickness.
		/// </summary>
		Color IButtonStroke.StrokeColor { get { return null; } }
		double IButtonStroke.StrokeThickness { get { return 0; } }
		int IButtonStroke.CornerRadius { get { return -1; } }
		/// <summary>
		/// Pressed and Released have empty bodies, so only Clicked acts.
		/// </summary>
		void IButton.Pressed() {
		}
		void IButton.Released() {
		}
		void IButton.Clicked() {
			// A null TapCommand makes the null-conditional give null, which is not equal to true,
			// so nothing runs.
			if(AllowTap && IsEnabled && TapCommand?.CanExecute(null) == true)
				TapCommand.Execute(null);
		}
	}

	/// <summary>
	/// A form item laid out by FormItemLayout: an image from ImageSource, then InlineContent (a
	/// view, or any other value shown as a label's text), HorizontalSpacing apart.
	/// </summary>
	public class FormItem : FormItemBase {
		public static readonly BindableProperty InlineContentProperty;
		public static readonly BindableProperty ImageSourceProperty;
		public static readonly BindableProperty HorizontalSpacingProperty;

		static FormItem() {
			var registrar = new BPRegistrar<FormItem>();
			// A View goes into the layout unchanged, null clears the slot, and any other value,
			// such as 5, becomes a Label with Text "5".
			InlineContentProperty = registrar.Create<object>(nameof(InlineContent), null, (x, _, nv) => x.layout.InlineContent = nv as View ?? (nv == null ? null : new Label { Text = nv.ToString() }));
			// Null removes the image; any other source is wrapped in a new Image.
			ImageSourceProperty = registrar.Create<ImageSource>(nameof(ImageSource), null, (x, _, nv) => x.layout.ImageContent = nv == null ? null : new Image { Source = nv });
			HorizontalSpacingProperty = registrar.Create(nameof(HorizontalSpacing), 0d, (x, _, nv) => x.layout.HorizontalIndent = nv);
		}

		/// <summary>
		/// The field initializer runs before the constructor body, so the layout exists before any
		/// property callback can reach it.
		/// </summary>
		readonly FormItemLayout layout = new FormItemLayout();

		public FormItem() {
			Content = layout;
		}

		public object InlineContent {
			get { return GetValue(InlineContentProperty); }
			set { SetValue(InlineContentProperty, value); }
		}
		public ImageSource ImageSource {
			get { return (ImageSource)GetValue(ImageSourceProperty); }
			set { SetValue(ImageSourceProperty, value); }
		}
		public double HorizontalSpacing {
			get { return (double)GetValue(HorizontalSpacingProperty); }
			set { SetValue(HorizontalSpacingProperty, value); }
		}
	}
}
