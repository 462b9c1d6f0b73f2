/*
 * Value converters for XAML bindings, with markup extensions that create them with preset
 * properties. The bool converters pick one of two configured values, TestConverter passes values
 * through, and none of them converts back.
 */
using System;
using Microsoft.Maui.Controls;
using System.Globalization;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Controls.Xaml;

namespace DevExpress.Maui.CollectionView.Internal {
	public class BoolToStringConverter : IValueConverter {
		public string TrueString { get; set; }
		public string FalseString { get; set; }

		/// <summary>
		/// Gives null unless value is a bool and the target type is exactly string, so a binding
		/// whose target type is object also gets null.
		/// </summary>
		public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture) {
			if(!(value is bool b) || targetType != typeof(string)) return null;
			return b ? TrueString : FalseString;
		}
		public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture) {
			throw new System.NotSupportedException();
		}
	}
	/// <summary>
	/// Lets XAML declare a configured BoolToStringConverter inline; the non-generic ProvideValue
	/// forwards to the typed one.
	/// </summary>
	class BoolToStringConverterExtension : IMarkupExtension<BoolToStringConverter> {
		public string TrueString { get; set; }
		public string FalseString { get; set; }


		/// <summary>
		/// Builds a new converter on every call, copying both strings.
		/// </summary>
		public BoolToStringConverter ProvideValue(System.IServiceProvider serviceProvider) {
			return new BoolToStringConverter() { TrueString = TrueString, FalseString = FalseString };
		}
		object IMarkupExtension.ProvideValue(System.IServiceProvider serviceProvider) => ProvideValue(serviceProvider);

	}
	public class BoolToImageSourceConverter : IValueConverter {

		public ImageSource FalseSource { get; set; }

		public ImageSource TrueSource { get; set; }

		public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture) {
			// Unlike the string converter, the target type is not checked; any non-bool input
			// gives null.
			if(!(value is bool b)) return null;
			return b ? TrueSource : FalseSource;
		}

		public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
	}
	class BoolToImageSourceConverterExtension : IMarkupExtension<BoolToImageSourceConverter> {

		public ImageSource TrueSource { get; set; }

		public ImageSource FalseSource { get; set; }

		/// <summary>
		/// Builds a new converter on every call, copying both sources.
		/// </summary>
		public BoolToImageSourceConverter ProvideValue(IServiceProvider serviceProvider) => new BoolToImageSourceConverter() { TrueSource = this.TrueSource, FalseSource = this.FalseSource };
		object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => this.ProvideValue(serviceProvider);
	}
	public class TestConverter : IValueConverter {
		public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture) {
			return value;
		}
		public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture) {
			throw new System.NotSupportedException();
		}
	}
	class TestConverterExtension : IMarkupExtension<TestConverter> {
		public TestConverter ProvideValue(System.IServiceProvider serviceProvider) {
			return new TestConverter() { };
		}
		object IMarkupExtension.ProvideValue(System.IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
	}
}
