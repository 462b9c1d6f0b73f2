/*
 * Wraps a DXPopup that shows a picker view above a footer of OK, Cancel and Clear actions, and
 * exposes the popup's settings and events. Alignment, margin, scrim and animation settings reach
 * the popup as soon as they change. Background and button settings are only stored until
 * UpdateFooterContent builds the layout; that method reads the stored fields, and from then on the
 * setters update the live controls. UpdateFooterContent must run before the popup is shown, since
 * it is the only code here that assigns the popup's content. Button presses reach listeners
 * through three commands that raise OkClicked, CancelClicked and ClearClicked, whichever footer is
 * in use.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using DevExpress.Maui.Controls;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace DevExpress.Maui.Editors.Internal {
	public abstract class AdvancedPickerDialog<TPicker> where TPicker : View {
		DXPopup popup;
		Grid buttonsLayout;
		SimpleButton okButton;
		SimpleButton cancelButton;
		SimpleButton clearButton;
		Grid mainLayout;
		Color backgroundColor;
		PopupHorizontalAlignment horizontalAlignment;
		PopupVerticalAlignment verticalAlignment;
		Thickness margin;
		Color scrimColor;
		bool allowScrim;
		TimeSpan animationDuration;
		Color buttonBackgroundColor;
		Color buttonTextColor;
		Color buttonPressedBackgroundColor;
		bool isClearButtonVisible;
		bool isClearButtonEnabled = true;

		/// <summary>
		/// Parents the picker to the popup before any layout exists, then applies defaults through
		/// the property setters so each one also reaches the popup. Margin = 16 converts to a
		/// uniform 16-unit thickness. A default reaches the popup only if it differs from the
		/// field's initial value, because every setter returns early on equality.
		/// </summary>
		protected AdvancedPickerDialog(TPicker popupContent) {
			this.popup = new DXPopup();
			this.Picker = popupContent;
			this.Picker.Parent = this.popup;
			this.VerticalAlignment = PopupVerticalAlignment.Fill;
			this.HorizontalAlignment = PopupHorizontalAlignment.Fill;
			this.AnimationDuration = TimeSpan.FromMilliseconds(300);
			this.Margin = 16;
			this.AllowScrim = true;
			this.popup.Opening += OnOpening;
			this.popup.Opened += OnOpened;
			this.popup.Closing += OnClosing;
			this.popup.Closed += OnClosed;
			// Both footer kinds share these commands: the built-in buttons bind them directly, and
			// a template receives them through its view model. Each command raises its event with
			// the dialog, not the popup, as sender.
			okCommand = new Command(() => OkClicked?.Invoke(this, EventArgs.Empty));
			cancelCommand = new Command(() => CancelClicked?.Invoke(this, EventArgs.Empty));
			clearCommand = new Command(() => ClearClicked?.Invoke(this, EventArgs.Empty));
	}
		Command okCommand;
		Command cancelCommand;
		Command clearCommand;
		/// <summary>
		/// Before UpdateFooterContent runs, the color is only stored, and the grid picks it up when
		/// it is built. After that, the setter also colors the popup itself, which the build step
		/// does not do.
		/// </summary>
		public Color BackgroundColor {
			get => backgroundColor;
			set {
				if(backgroundColor == value)
					return;
				backgroundColor = value;
				if(mainLayout == null)
					return;
				UpdateBackgroundColor();
			}
		}
		public PopupHorizontalAlignment HorizontalAlignment {
			get => horizontalAlignment;
			set {
				if(horizontalAlignment == value)
					return;
				horizontalAlignment = value;
				UpdateHorizontalAlignment();
			}
		}
		public PopupVerticalAlignment VerticalAlignment {
			get => verticalAlignment;
			set {
				if(verticalAlignment == value)
					return;
				verticalAlignment = value;
				UpdateVerticalAlignment();
			}
		}
		public Thickness Margin {
			get => margin;
			set {
				if(margin == value)
					return;
				margin = value;
				UpdateMargin();
			}
		}
		public Color ScrimColor {
			get => scrimColor;
			set {
				if(scrimColor == value)
					return;
				scrimColor = value;
				UpdateScrimColor();
			}
		}
		public bool AllowScrim {
			get => allowScrim;
			set {
				if(allowScrim == value)
					return;
				allowScrim = value;
				UpdateAllowScrim();
			}
		}
		public TimeSpan AnimationDuration {
			get => animationDuration;
			set {
				if(animationDuration == value)
					return;
				animationDuration = value;
				UpdateAnimationDuration();
			}
		}
		/// <summary>
		/// The three button setters update nothing unless OK, Cancel and Clear all exist. With a
		/// template footer, OK and Cancel are null, so the value is only kept for a later rebuild
		/// with default buttons.
		/// </summary>
		public Color ButtonBackgroundColor {
			get => buttonBackgroundColor;
			set {
				if(buttonBackgroundColor == value)
					return;
				buttonBackgroundColor = value;
				if(okButton == null || cancelButton == null || clearButton == null)
					return;
				UpdateButtonBackground();
			}
		}
		public Color ButtonTextColor {
			get => buttonTextColor;
			set {
				if(buttonTextColor == value)
					return;
				buttonTextColor = value;
				if(okButton == null || cancelButton == null || clearButton == null)
					return;
				UpdateButtonTextColor();
			}
		}
		public Color ButtonPressedBackgroundColor {
			get => buttonPressedBackgroundColor;
			set {
				if(buttonPressedBackgroundColor == value)
					return;
				buttonPressedBackgroundColor = value;
				if(okButton == null || cancelButton == null || clearButton == null)
					return;
				UpdateButtonPressedBackgroundColor();
			}
		}
		/// <summary>
		/// Only clearButton is checked here. The stored flag is also copied into every clear button
		/// that UpdateFooterContent creates.
		/// </summary>
		public bool IsClearButtonVisible {
			get => isClearButtonVisible;
			set {
				if(isClearButtonVisible == value)
					return;
				isClearButtonVisible = value;
				if(clearButton == null)
					return;
				UpdateIsClearButtonVisible();
			}
		}
		public bool IsClearButtonEnabled {
			get => isClearButtonEnabled;
			set {
				if(isClearButtonEnabled == value)
					return;
				isClearButtonEnabled = value;
				if(clearButton == null)
					return;
				UpdateIsClearButtonEnabled();
			}
		}

		public bool IsOpen {
			get => popup.IsOpen;
			set => popup.IsOpen = value;
		}
		public TPicker Picker { get; }
		internal View Popup => popup;

		public event CancelEventHandler Opening;
		public event EventHandler Opened;
		public event CancelEventHandler Closing;
		public event EventHandler Closed;
		public event EventHandler OkClicked;
		public event EventHandler CancelClicked;
		public event EventHandler ClearClicked;

		/// <summary>
		/// Rebuilds the whole content on every call: a new grid with the picker in a star-sized row
		/// 0 and a footer in an auto-sized row 1. Without an owner PickerButtonAreaTemplate, it
		/// creates new Clear, Cancel and OK buttons from the stored colors and flags. Otherwise it
		/// inflates the template and binds it to a view model holding the same three commands.
		/// </summary>
		public void UpdateFooterContent(DateEdit owner) {
			mainLayout = new Grid {
				RowDefinitions = new RowDefinitionCollection {
					new RowDefinition { Height = GridLength.Star },
					new RowDefinition { Height = GridLength.Auto }
				},
				BackgroundColor = backgroundColor,
				Children = { Picker }
			};
			if(owner.PickerButtonAreaTemplate == null) {
				var buttonPadding = new Thickness(4);
				okButton = new SimpleButton {
					VerticalOptions = Microsoft.Maui.Controls.LayoutOptions.End,
					BackgroundColor = buttonBackgroundColor,
					PressedBackgroundColor = buttonPressedBackgroundColor,
					TextColor = buttonTextColor,
					FontSize = 14,
					FontAttributes = FontAttributes.Bold,
					Padding = buttonPadding,
					Margin = new Thickness(24, 0, 24, 16)
				};
				cancelButton = new SimpleButton {
					VerticalOptions = Microsoft.Maui.Controls.LayoutOptions.End,
					BackgroundColor = buttonBackgroundColor,
					PressedBackgroundColor = buttonPressedBackgroundColor,
					TextColor = buttonTextColor,
					FontSize = 14,
					FontAttributes = FontAttributes.Bold,
					Padding = buttonPadding,
					Margin = new Thickness(0, 0, 0, 16)
				};
				clearButton = new SimpleButton {
					IsVisible = IsClearButtonVisible,
					VerticalOptions = Microsoft.Maui.Controls.LayoutOptions.End,
					HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.Start,
					FontAttributes = FontAttributes.Bold,
					BackgroundColor = buttonBackgroundColor,
					PressedBackgroundColor = buttonPressedBackgroundColor,
					DisabledBackgroundColor = Colors.Transparent,
					TextColor = buttonTextColor,
					FontSize = 14,
					Padding = buttonPadding,
					Margin = new Thickness(24, 0, 8, 16)
				};
				// Cancel and OK sit together in the auto-width right column, while Clear fills the
				// start-aligned star column at the left edge.
				var stackLayout = new HorizontalStackLayout {
					HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.End,
					Children = { cancelButton, okButton }
				};
				buttonsLayout = new Grid {
					ColumnDefinitions = new ColumnDefinitionCollection {
						new ColumnDefinition { Width = GridLength.Star },
						new ColumnDefinition { Width = GridLength.Auto }
					},
					Children = { clearButton, stackLayout }
				};
				Grid.SetColumn(stackLayout, 1);
				Grid.SetRow(buttonsLayout, 1);
				mainLayout.Children.Add(buttonsLayout);
				// Captions are fetched from the localizer on every rebuild.
				okButton.Text = EditorLocalizer.GetString(EditorStringId.DateEdit_Picker_OK);
				cancelButton.Text = EditorLocalizer.GetString(EditorStringId.DateEdit_Picker_CANCEL);
				clearButton.Text = EditorLocalizer.GetString(EditorStringId.DateEdit_Picker_CLEAR);
				okButton.Command = okCommand;
				cancelButton.Command = cancelCommand;
				clearButton.Command = clearCommand;
				clearButton.IsEnabled = IsClearButtonEnabled;
			} else {
				// OK and Cancel are set to null so the button setters skip their updates while a
				// template footer is in use; clearButton keeps any earlier instance.
				okButton = null;
				cancelButton = null;
				buttonsLayout = null;
				object content = owner.PickerButtonAreaTemplate.CreateContent();
				var buttonAreaViewModel = new DateEditPickerButtonAreaViewModel(okCommand,
					cancelCommand, clearCommand, owner);
				// If the template does not yield a VisualElement, the method returns before
				// touching popup.Content. The popup then keeps its previous content, even though
				// mainLayout already holds the new grid.
				var footer = content as VisualElement;
				if(footer == null)
					return;
				Grid.SetRow(footer, 1);
				mainLayout.Children.Add(footer);
				footer.BindingContext = buttonAreaViewModel;
			}
			popup.Content = mainLayout;
		}
		/// <summary>
		/// The handlers re-raise with the popup's sender and the same args instance, so any Cancel
		/// a listener sets on Opening or Closing is visible to the popup afterwards.
		/// </summary>
		void OnOpening(object sender, CancelEventArgs e) {
			Opening?.Invoke(sender, e);
		}
		void OnOpened(object sender, EventArgs e) {
			Opened?.Invoke(sender, e);
		}
		void OnClosing(object sender, CancelEventArgs e) {
			Closing?.Invoke(sender, e);
		}
		void OnClosed(object sender, EventArgs e) {
			Closed?.Invoke(sender, e);
		}
		void UpdateBackgroundColor() {
			mainLayout.BackgroundColor = BackgroundColor;
			Popup.BackgroundColor = BackgroundColor;
		}
		void UpdateButtonBackground() {
			okButton.BackgroundColor = ButtonBackgroundColor;
			cancelButton.BackgroundColor = ButtonBackgroundColor;
			clearButton.BackgroundColor = ButtonBackgroundColor;
		}
		/// <summary>
		/// Pressed text color is kept equal to the text color only through this setter; buttons
		/// built by UpdateFooterContent start without a pressed text color.
		/// </summary>
		void UpdateButtonTextColor() {
			okButton.TextColor = ButtonTextColor;
			cancelButton.TextColor = ButtonTextColor;
			clearButton.TextColor = ButtonTextColor;
			okButton.PressedTextColor = ButtonTextColor;
			cancelButton.PressedTextColor = ButtonTextColor;
			clearButton.PressedTextColor = ButtonTextColor;
		}
		void UpdateButtonPressedBackgroundColor() {
			okButton.PressedBackgroundColor = ButtonPressedBackgroundColor;
			cancelButton.PressedBackgroundColor = ButtonPressedBackgroundColor;
			clearButton.PressedBackgroundColor = ButtonPressedBackgroundColor;
		}
		void UpdateIsClearButtonVisible() {
			clearButton.IsVisible = IsClearButtonVisible;
		}
		void UpdateIsClearButtonEnabled() {
			clearButton.IsEnabled = IsClearButtonEnabled;
		}
		void UpdateHorizontalAlignment() {
			popup.HorizontalAlignment = HorizontalAlignment;
		}
		void UpdateVerticalAlignment() {
			popup.VerticalAlignment = VerticalAlignment;
		}
		void UpdateMargin() {
			popup.Margin = Margin;
		}
		void UpdateScrimColor() {
			popup.ScrimColor = ScrimColor;
		}
		void UpdateAllowScrim() {
			popup.AllowScrim = AllowScrim;
		}
		void UpdateAnimationDuration() {
			popup.AnimationDuration = AnimationDuration;
		}
	}
}
