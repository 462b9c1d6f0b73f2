/*
 * Provides XAML markup extensions that pick one of five size buckets (extra small to extra large)
 * based on the screen's width, its height, or both. Each candidate value is first converted to the
 * target property's type by Convert. Convert yields Unset when a value is unspecified or its
 * conversion fails. The converted candidates, the current size and four thresholds are then handed
 * to ON.ScreenSizeCore or ON.DisplaySizeCore, and the result of that call is returned. The width
 * and height extensions cache their converted candidates, subscribe to
 * DisplayHelper.MainDisplayInfoChanged and re-evaluate through UpdateValue, while
 * OnDisplaySizeExtension computes its value once, inside ProvideValue.
 */
using DevExpress.Maui.Core.Internal;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using System;
using System.Reflection;

namespace DevExpress.Maui.Core {
    public abstract class OnScreenSizeExtensionBase : DynamicMarkupExtensionBase {
        /// <summary>
        /// Holds the converted candidates that OnBeforeProvideValue stores and GetValue reads; they
        /// stay null until that hook has run, so GetValue depends on it running first.
        /// </summary>
        object el, l, m, s, es;

        /// <summary>
        /// The thresholds are abstract so that each subclass supplies defaults from the matching
        /// dimension (Width or Height) of the shared default threshold sizes.
        /// </summary>
        public abstract double ExtraLargeThreshold { get; set; }
        public abstract double LargeThreshold { get; set; }
        public abstract double MediumThreshold { get; set; }
        public abstract double SmallThreshold { get; set; }
        public IValueConverter? Converter { get; set; }
        public object? ConverterParameter { get; set; }
        /// <summary>
        /// Every candidate defaults to Unset, so an unassigned bucket reaches the selection as
        /// Unset rather than as null; an explicit null is not treated as unset.
        /// </summary>
        public object? ExtraLarge { get; set; } = Unset;
        public object? Large { get; set; } = Unset;
        public object? Medium { get; set; } = Unset;
        public object? Small { get; set; } = Unset;
        public object? ExtraSmall { get; set; } = Unset;
        /// <summary>
        /// Conversion happens here rather than in GetValue, so each re-evaluation after a display
        /// change only re-selects among the cached results instead of converting again.
        /// </summary>
        protected override void OnBeforeProvideValue(Type propType) {
            el = OnDisplaySizeExtension.Convert(ExtraLarge, propType, Converter, ConverterParameter);
            l = OnDisplaySizeExtension.Convert(Large, propType, Converter, ConverterParameter);
            m = OnDisplaySizeExtension.Convert(Medium, propType, Converter, ConverterParameter);
            s = OnDisplaySizeExtension.Convert(Small, propType, Converter, ConverterParameter);
            es = OnDisplaySizeExtension.Convert(ExtraSmall, propType, Converter, ConverterParameter);
        }
        protected override void Subscribe() {
            // MainDisplayInfoChanged is reached through the type name, so it is a static event;
            // the subscription keeps this extension reachable until Unsubscribe removes the same
            // handler.
            DisplayHelper.MainDisplayInfoChanged += OnMainDisplayInfoChanged;
        }
        protected override void Unsubscribe() {
            DisplayHelper.MainDisplayInfoChanged -= OnMainDisplayInfoChanged;
        }
        protected override object? GetValue() {
            // Reads the live screen size on every call, so after a rotation or resize the result
            // can change while the cached candidates stay the same.
            return ON.ScreenSizeCore(GetCurrentScreenSize(), Unset, es, s, m, l, el, SmallThreshold, MediumThreshold, LargeThreshold, ExtraLargeThreshold);
        }
        protected abstract double GetCurrentScreenSize();
        /// <summary>
        /// Any change to the main display info triggers re-evaluation, even if the dimension this
        /// extension measures did not change.
        /// </summary>
        void OnMainDisplayInfoChanged(object sender, DisplayInfoChangedEventArgs e) {
            UpdateValue();
        }
    }

    /// <summary>
    /// <para>Represent a markup extension (<a href="https://learn.microsoft.com/en-us/dotnet/maui/fundamentals/markup/">XAML</a>) that returns different values depending on the current screen width.</para>
    /// </summary>    
    public class OnScreenWidthExtension : OnScreenSizeExtensionBase {
        /// <summary>
        /// The defaults use the Width component of the shared default Size thresholds; the height
        /// extension uses the Height component of the same sizes.
        /// </summary>
        public override double ExtraLargeThreshold { get; set; }= ON.DefaultScreenExtraLargeThreshold.Width;
        public override double LargeThreshold { get; set; } = ON.DefaultScreenLargeThreshold.Width;
        public override double MediumThreshold { get; set; } = ON.DefaultScreenMediumThreshold.Width;
        public override double SmallThreshold { get; set; } = ON.DefaultScreenSmallThreshold.Width;
        protected override double GetCurrentScreenSize() => DisplayHelper.CurrentScreenWidth;
    }


    /// <summary>
    /// Represent a markup extension (<a href="https://learn.microsoft.com/en-us/dotnet/maui/fundamentals/markup/">XAML</a>) that returns different values depending on the current screen height.
    /// </summary>    
    public class OnScreenHeightExtension : OnScreenSizeExtensionBase {
        public override double ExtraLargeThreshold { get; set; } = ON.DefaultScreenExtraLargeThreshold.Height;
        public override double LargeThreshold { get; set; } = ON.DefaultScreenLargeThreshold.Height;
        public override double MediumThreshold { get; set; } = ON.DefaultScreenMediumThreshold.Height;
        public override double SmallThreshold { get; set; } = ON.DefaultScreenSmallThreshold.Height;
        protected override double GetCurrentScreenSize() => DisplayHelper.CurrentScreenHeight;
    }
    /// <summary>
    /// This variant is not dynamic: it returns a single value chosen against full Size thresholds
    /// and does not subscribe to later display changes.
    /// </summary>
    public class OnDisplaySizeExtension : IMarkupExtension {
        public IValueConverter? Converter { get; set; }
        public object? ConverterParameter { get; set; }
        public object? ExtraLarge { get; set; } = Unset;
        public object? Large { get; set; } = Unset;
        public object? Medium { get; set; } = Unset;
        public object? Small { get; set; } = Unset;
        public object? ExtraSmall { get; set; } = Unset;
        public Size ExtraLargeThreshold { get; set; } = ON.DefaultScreenExtraLargeThreshold;
        public Size LargeThreshold { get; set; } = ON.DefaultScreenLargeThreshold;
        public Size MediumThreshold { get; set; } = ON.DefaultScreenMediumThreshold;
        public Size SmallThreshold { get; set; } = ON.DefaultScreenSmallThreshold;
        /// <summary>
        /// The sentinel used by the candidates and by Convert is BindableProperty.UnsetValue, and
        /// it is compared by reference.
        /// </summary>
        private static object Unset {
            get { return BindableProperty.UnsetValue; }
        }
        public object ProvideValue(IServiceProvider serviceProvider) {
            // A null serviceProvider also ends up throwing below, because the null-conditional
            // call yields null.
            IProvideValueTarget targetProvider = serviceProvider?.GetService<IProvideValueTarget>();
            if(targetProvider is null)
                throw new ArgumentException("serviceProvider does not provide valid IProvideValueTarget service.");

            BindableProperty? bindableProperty;
            PropertyInfo? propertyInfo = null;
            Type? type = null;
            // Inside a Style Setter the target object is the Setter itself, so the type comes from
            // the property it sets rather than from TargetProperty.
            var setter = targetProvider.TargetObject as Setter;
            if(setter != null) bindableProperty = setter.Property;
            else {
                setter = null;
                bindableProperty = targetProvider.TargetProperty as BindableProperty;
                propertyInfo = targetProvider.TargetProperty as PropertyInfo;
            }
            // BindableProperty takes precedence over PropertyInfo; if neither is available (for
            // example a Setter whose Property is null), there is no conversion target and this
            // throws.
            var returnType = bindableProperty?.ReturnType ?? propertyInfo?.PropertyType
                ?? throw new InvalidOperationException("Cannot determine property type.");
            type = returnType;

            object? xl = Convert(ExtraLarge, type, Converter, ConverterParameter);
            object? l = Convert(Large, type, Converter, ConverterParameter);
            object? m = Convert(Medium, type, Converter, ConverterParameter);
            object? s = Convert(Small, type, Converter, ConverterParameter);
            object? xs = Convert(ExtraSmall, type, Converter, ConverterParameter);

            return ON.DisplaySizeCore(Unset, xs, s, m, l, xl, SmallThreshold, MediumThreshold, LargeThreshold, ExtraLargeThreshold);
        }
        /// <summary>
        /// The Unset check comes first, so neither a converter nor the built-in conversion ever
        /// receives the sentinel. A supplied converter then replaces the built-in conversion
        /// entirely and is called with the current UI culture.
        /// </summary>
        internal static object? Convert(object? value, Type targetType, IValueConverter? converter, object? converterParameter) {
            if(value == Unset) return Unset;
            if(converter != null)
                return converter.Convert(value, targetType, converterParameter, System.Globalization.CultureInfo.CurrentUICulture);
            object? result = ConvertHelper.ConvertToXamlType(value, targetType, out Exception? ex);
            // A failed built-in conversion is not rethrown; it degrades to Unset, so a bad literal
            // behaves like an unassigned bucket.
            if(ex != null) return Unset;
            return result;
        }

    }
}
