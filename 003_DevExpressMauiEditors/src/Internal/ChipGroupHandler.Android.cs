/*
 * Drives a native Android chip group from a MAUI ChipGroup element. Setup creates the view
 * provider and subscribes to its ViewChanged event, which marks the native items for update.
 * ConnectHandler connects the provider, attaches it to the control, and pushes all properties.
 * UpdateValue maps appearance property names to individual Assign methods, each of which stops
 * once the native control is disposed.
 */
using System;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Handlers;
using DevExpress.Maui.Core.Internal;
using AView = Android.Views.View;
using DevExpress.Android.Editors;
using Android.Content;
using DevExpress.Maui.Controls.Android.Internal;
using DevExpress.Maui.Core.Android.Internal;
using System.Reflection;
using Microsoft.Maui.Platform;

namespace DevExpress.Maui.Editors.Internal {
	public class ChipGroupHandler<T>: DXViewHandler<T, DevExpress.Android.Editors.ChipGroup> where T : ChipGroup {
		/// <summary>
		/// Created in Setup; ConnectHandler and DisconnectHandler dereference it, so Setup must run
		/// before them.
		/// </summary>
		internal CGViewProvider<T> viewProvider;

		protected virtual ChipGroupActualAppearance ActualAppearance => Element.ActualAppearance;

		protected override void ConnectHandler(DevExpress.Android.Editors.ChipGroup nativeView) {
			base.ConnectHandler(nativeView);
			viewProvider.Connect();
			// The provider is reassigned only when it differs, avoiding a redundant native
			// provider reset.
			if(Control.Provider != viewProvider)
				Control.Provider = viewProvider;
			AssignProperties();
		}
		protected override void DisconnectHandler(DevExpress.Android.Editors.ChipGroup nativeView) {
			base.DisconnectHandler(nativeView);
			viewProvider.Disconnect();
		}
		/// <summary>
		/// The action object is bound to the element so native layout changes can be reported back
		/// to it.
		/// </summary>
		protected override DevExpress.Android.Editors.ChipGroup CreateNativeView() {
			IChipGroupAction impl = new ChipGroupActionImplementation(Element);
			return new DevExpress.Android.Editors.ChipGroup(this.Context) { ChipGroupAction = impl };
		}
		protected override void Setup() {
			base.Setup();
			viewProvider = CreateViewProvider(Context);
			viewProvider.ViewChanged += OnViewProviderViewChanged;
		}
		protected override void UpdateAll() {
			base.UpdateAll();
			AssignProperties();
		}
		internal virtual CGViewProvider<T> CreateViewProvider(Context context) =>
			new CGViewProvider<T>(this, context);

		void OnViewProviderViewChanged(object sender, EventArgs e) {
			if(Control.IsDisposed())
				return;
			Control?.SetItemsNeedUpdate();
		}
		public override void UpdateValue(string propertyName) {
			if(Control.IsDisposed())
				return;
			// IsEnabled is consumed with no native change, so it does not reach the base handler.
			if (propertyName == VisualElement.BackgroundColorProperty.PropertyName) AssignBackgroundColor();
			else if (propertyName == nameof(ActualAppearance.IsMultiline)) AssignLayoutMode();
			else if (propertyName == nameof(ActualAppearance.Padding)) AssignPadding();
			else if (propertyName == nameof(ActualAppearance.HorizontalSpacing)) AssignHorizontalSpacing();
			else if (propertyName == nameof(ActualAppearance.VerticalSpacing)) AssignVerticalSpacing();
			else if (propertyName == nameof(ChipGroup.IsScrollBarVisible)) AssignScrollBarVisible();
			else if (propertyName == VisualElement.IsEnabledProperty.PropertyName) { }
			else base.UpdateValue(propertyName);
		}
		void AssignProperties() {
			if(Control.IsDisposed())
				return;
			// Uses reflection to replay every public instance property name of T through
			// UpdateValue; names that match no case here go to the base handler.
			foreach(var property in typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance)) {
				UpdateValue(property.Name);
			}
		}

		void AssignBackgroundColor() {
			if(Control.IsDisposed())
				return;
			Control.SetBackgroundColor(ActualAppearance.BackgroundColor.ToAndroidColor());
		}

		void AssignVerticalSpacing() {
			if(Control.IsDisposed())
				return;
			// Spacing and padding values are converted to pixels with ContextUtils.DXToPixels and
			// truncated to int.
			Control.VerticalItemSpacing = (int)ContextUtils.DXToPixels(Context, ActualAppearance.VerticalSpacing);
		}

		void AssignHorizontalSpacing() {
			if(Control.IsDisposed())
				return;
			Control.HorizontalItemSpacing = (int)ContextUtils.DXToPixels(Context, ActualAppearance.HorizontalSpacing);
		}

		void AssignPadding() {
			if(Control.IsDisposed())
				return;
			Thickness padding = ActualAppearance.Padding;
			Control.SetPadding((int)ContextUtils.DXToPixels(Context, padding.Left), (int)ContextUtils.DXToPixels(Context, padding.Top), (int)ContextUtils.DXToPixels(Context, padding.Right), (int)ContextUtils.DXToPixels(Context, padding.Bottom));
		}

		void AssignLayoutMode() {
			if(Control.IsDisposed())
				return;
			Control.Multiline = ActualAppearance.IsMultiline;
		}

		void AssignScrollBarVisible() {
			if(Control.IsDisposed())
				return;
			Control.ScrollBarVisible = Element.IsScrollBarVisible;
		}
	}
}
