/*
 * Builds the registration form in code: a header, personal-data and CV cards two-way bound to the
 * binding context, a loading popup opened by IsBusy, and a submit button, inside a scroll view.
 * Chip colours come from light/dark theme bindings created per setter.
 */
#pragma warning disable
using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;

namespace EvvoVan.Views.Register
{
    public partial class RegisterPage2 : global::Microsoft.Maui.Controls.ContentPage
    {
        private global::DevExpress.Maui.Editors.TextEdit txtTlfMovil;
        private global::DevExpress.Maui.Controls.DXPopup popUpCargando;

        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Maui.Controls.SourceGen", "1.0.0.0")]
        private void InitializeComponent()
        {
            var invertedBoolConverter = new global::CommunityToolkit.Maui.Converters.InvertedBoolConverter();
            var mergedResources = new ResourceDictionary();
            mergedResources.Add("InvertedBoolConverter", invertedBoolConverter);

            Title = "Registro";
            Resources.Add("FirstValidationErrorConverter", new global::EvvoVan.Converters.FirstValidationErrorConverter());

            var chipGroupStyle = new Style(typeof(global::DevExpress.Maui.Editors.FilterChipGroup));

            var selectedBackgroundSetter = new Setter { Property = global::DevExpress.Maui.Editors.SelectableChipGroup.ChipSelectedBackgroundColorProperty };
            selectedBackgroundSetter.Value = ThemeBinding(selectedBackgroundSetter, FindResource("Secondary"), FindResource("Black"));
            chipGroupStyle.Setters.Add(selectedBackgroundSetter);

            var checkIconSetter = new Setter { Property = global::DevExpress.Maui.Editors.ChipGroup.ChipCheckIconColorProperty };
            checkIconSetter.Value = ThemeBinding(checkIconSetter, Colors.White, Colors.White);
            chipGroupStyle.Setters.Add(checkIconSetter);

            var textColorSetter = new Setter { Property = global::DevExpress.Maui.Editors.ChipGroup.ChipTextColorProperty };
            textColorSetter.Value = ThemeBinding(textColorSetter, FindResource("Gray600"), Colors.White);
            chipGroupStyle.Setters.Add(textColorSetter);

            var selectedBorderSetter = new Setter { Property = global::DevExpress.Maui.Editors.SelectableChipGroup.ChipSelectedBorderColorProperty };
            selectedBorderSetter.Value = ThemeBinding(selectedBorderSetter, FindResource("Primary"), FindResource("Primary"));
            chipGroupStyle.Setters.Add(selectedBorderSetter);

            chipGroupStyle.Setters.Add(new Setter { Property = global::DevExpress.Maui.Editors.ChipGroup.ChipBorderThicknessProperty, Value = 1d });

            var selectedTextSetter = new Setter { Property = global::DevExpress.Maui.Editors.SelectableChipGroup.ChipSelectedTextColorProperty };
            selectedTextSetter.Value = ThemeBinding(selectedTextSetter, Colors.White, FindResource("Secondary"));
            chipGroupStyle.Setters.Add(selectedTextSetter);

            chipGroupStyle.Setters.Add(new Setter { Property = global::DevExpress.Maui.Editors.ChipGroup.ChipFontAttributesProperty, Value = FontAttributes.None });

            Resources.Add(chipGroupStyle);
            Resources.Add(mergedResources);

            // Header
            var headerFrame = new Frame
            {
                ZIndex = 1,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 120d,
                CornerRadius = 20f,
                Margin = new Thickness(-5d, -15d, -5d, 0d),
            };
            headerFrame.SetValue(VisualElement.BackgroundColorProperty, FindResource("Primary"));
            Grid.SetRow(headerFrame, 0);
            Grid.SetRowSpan(headerFrame, 2);

            var headerStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(0d, 0d, 0d, 0d),
                VerticalOptions = LayoutOptions.CenterAndExpand,
            };
            headerStack.Children.Add(new Label
            {
                Text = "Datos del registro",
                TextColor = Colors.White,
                FontSize = 18d,
                FontFamily = "RobotoBold",
                HorizontalOptions = LayoutOptions.Center,
            });
            headerStack.Children.Add(new Label
            {
                Text = "Los datos obligatorios, contendrán (*)",
                TextColor = Colors.White,
                FontSize = 12d,
                HorizontalOptions = LayoutOptions.Center,
            });
            headerFrame.Content = headerStack;

            // Form
            var formStack = new VerticalStackLayout { ZIndex = 2 };
            formStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("SolicitudEnviada", converter: new global::CommunityToolkit.Maui.Converters.InvertedBoolConverter()));

            // Personal data card
            var personalFrame = new Frame();
            personalFrame.SetValue(VisualElement.StyleProperty, FindResource("cardButtonStyle"));
            personalFrame.Margin = new Thickness(20d, -30d, 20d, 0d);
            personalFrame.Padding = new Thickness(10d);
            personalFrame.HorizontalOptions = LayoutOptions.FillAndExpand;
            personalFrame.VerticalOptions = LayoutOptions.FillAndExpand;
            personalFrame.HasShadow = true;

            var personalStack = new VerticalStackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Fill,
                Padding = new Thickness(10d),
                Margin = new Thickness(0d, 0d, 0d, 0d),
            };

            var personalTitle = new Label
            {
                Text = "Datos Personales",
                FontAttributes = FontAttributes.Bold,
            };
            personalTitle.SetValue(Label.TextColorProperty, FindResource("Secondary"));
            personalTitle.FontSize = 12d;
            personalTitle.Margin = new Thickness(0d, 0d, 0d, 10d);
            personalTitle.HorizontalOptions = LayoutOptions.Start;
            personalStack.Children.Add(personalTitle);

            var txtNombre = new global::DevExpress.Maui.Editors.TextEdit();
            txtNombre.SetValue(VisualElement.StyleProperty, FindResource("TextEditStyle"));
            txtNombre.MaxCharacterCountOverflowMode = global::DevExpress.Maui.Editors.OverflowMode.LimitInput;
            txtNombre.AutofillContentType = global::DevExpress.Maui.Editors.AutofillContentType.Name;
            txtNombre.MaxCharacterCount = 15;
            txtNombre.HorizontalOptions = LayoutOptions.FillAndExpand;
            txtNombre.LabelText = "Nombre*";
            txtNombre.SetBinding(global::DevExpress.Maui.Editors.EditBase.ErrorTextProperty, new Binding("ErrorNombre"));
            txtNombre.SetBinding(global::DevExpress.Maui.Editors.EditBase.HasErrorProperty, new Binding("Nombre.IsValid", converter: invertedBoolConverter));
            txtNombre.SetBinding(global::DevExpress.Maui.Editors.TextEditBase.TextProperty, new Binding("Nombre.Value", BindingMode.TwoWay));
            personalStack.Children.Add(txtNombre);

            var emp = new global::DevExpress.Maui.Editors.TextEdit();
            emp.SetValue(VisualElement.StyleProperty, FindResource("TextEditStyle"));
            emp.MaxCharacterCountOverflowMode = global::DevExpress.Maui.Editors.OverflowMode.LimitInput;
            emp.MaxCharacterCount = 15;
            emp.HorizontalOptions = LayoutOptions.FillAndExpand;
            emp.LabelText = "Apellido 1*";
            emp.SetBinding(global::DevExpress.Maui.Editors.EditBase.ErrorTextProperty, new Binding("ErrorApellido1"));
            emp.SetBinding(global::DevExpress.Maui.Editors.EditBase.HasErrorProperty, new Binding("Apellido1.IsValid", converter: invertedBoolConverter));
            emp.SetBinding(global::DevExpress.Maui.Editors.TextEditBase.TextProperty, new Binding("Apellido1.Value", BindingMode.TwoWay));
            personalStack.Children.Add(emp);

            var txtApellido2 = new global::DevExpress.Maui.Editors.TextEdit();
            txtApellido2.SetValue(VisualElement.StyleProperty, FindResource("TextEditStyle"));
            txtApellido2.MaxCharacterCountOverflowMode = global::DevExpress.Maui.Editors.OverflowMode.LimitInput;
            txtApellido2.MaxCharacterCount = 15;
            txtApellido2.HorizontalOptions = LayoutOptions.FillAndExpand;
            txtApellido2.LabelText = "Apellido 2*";
            txtApellido2.SetBinding(global::DevExpress.Maui.Editors.EditBase.ErrorTextProperty, new Binding("ErrorApellido2"));
            txtApellido2.SetBinding(global::DevExpress.Maui.Editors.EditBase.HasErrorProperty, new Binding("Apellido2.IsValid", converter: invertedBoolConverter));
            txtApellido2.SetBinding(global::DevExpress.Maui.Editors.TextEditBase.TextProperty, new Binding("Apellido2.Value", BindingMode.TwoWay));
            personalStack.Children.Add(txtApellido2);

            var cmbTipoIdent = new global::DevExpress.Maui.Editors.ComboBoxEdit();
            cmbTipoIdent.SetValue(VisualElement.StyleProperty, FindResource("ComboBoxEditStyle"));
            cmbTipoIdent.Margin = new Thickness(0d, 2d, 0d, -4d);
            cmbTipoIdent.IsFilterEnabled = true;
            cmbTipoIdent.SetBinding(global::DevExpress.Maui.Editors.ItemsEditBase.ItemsSourceProperty, new Binding("ListTiposNIF"));
            cmbTipoIdent.LabelText = "Tipo Ident.*";
            cmbTipoIdent.SetBinding(global::DevExpress.Maui.Editors.ComboBoxEdit.SelectedItemProperty, new Binding("TipoIdenSeleccionado", BindingMode.TwoWay));
            cmbTipoIdent.DisplayMember = "Nombre";
            cmbTipoIdent.ValueMember = "Codigo";
            cmbTipoIdent.FilterCondition = global::DevExpress.Maui.Core.DataFilterCondition.Contains;
            cmbTipoIdent.PickerShowMode = global::DevExpress.Maui.Editors.DropDownShowMode.BottomSheet;
            cmbTipoIdent.ReserveBottomTextLine = true;
            var selectionChangedBehavior = new global::EvvoVan.Behaviors.EventToCommandBehavior();
            selectionChangedBehavior.SetValue(global::EvvoVan.Behaviors.EventToCommandBehavior.EventNameProperty, "SelectionChanged");
            selectionChangedBehavior.SetBinding(global::EvvoVan.Behaviors.EventToCommandBehavior.CommandProperty, new Binding("SelectedTipoIdentificadorChangedCommand"));
            cmbTipoIdent.Behaviors.Add(selectionChangedBehavior);
            personalStack.Children.Add(cmbTipoIdent);

            var txtNif = new global::DevExpress.Maui.Editors.TextEdit();
            txtNif.SetValue(VisualElement.StyleProperty, FindResource("TextEditStyle"));
            txtNif.MaxCharacterCountOverflowMode = global::DevExpress.Maui.Editors.OverflowMode.LimitInput;
            txtNif.MaxCharacterCount = 12;
            txtNif.HorizontalOptions = LayoutOptions.FillAndExpand;
            txtNif.LabelText = "NIF*";
            txtNif.SetBinding(global::DevExpress.Maui.Editors.EditBase.ErrorTextProperty, new Binding("ErrorNIF"));
            txtNif.SetBinding(global::DevExpress.Maui.Editors.EditBase.HasErrorProperty, new Binding("NIF.IsValid", converter: invertedBoolConverter));
            txtNif.SetBinding(global::DevExpress.Maui.Editors.TextEditBase.TextProperty, new Binding("NIF.Value", BindingMode.TwoWay));
            personalStack.Children.Add(txtNif);

            var phoneEdit = new global::DevExpress.Maui.Editors.TextEdit();
            phoneEdit.Mask = "(+00) 000-00-00-00";
            phoneEdit.SetValue(VisualElement.StyleProperty, FindResource("TextEditStyle"));
            phoneEdit.ReserveBottomTextLine = true;
            phoneEdit.AutofillContentType = global::DevExpress.Maui.Editors.AutofillContentType.AddressCountry;
            phoneEdit.Keyboard = Keyboard.Numeric;
            phoneEdit.HorizontalOptions = LayoutOptions.FillAndExpand;
            phoneEdit.LabelText = "Tlf. Móvil*";
            phoneEdit.SetBinding(global::DevExpress.Maui.Editors.EditBase.ErrorTextProperty, new Binding("ErrorTelefMovil"));
            phoneEdit.SetBinding(global::DevExpress.Maui.Editors.EditBase.HasErrorProperty, new Binding("TelefMovil.IsValid", converter: invertedBoolConverter));
            phoneEdit.SetBinding(global::DevExpress.Maui.Editors.TextEditBase.TextProperty, new Binding("TelefMovil.Value", BindingMode.TwoWay));
            personalStack.Children.Add(phoneEdit);
            txtTlfMovil = phoneEdit;

            personalFrame.Content = personalStack;
            formStack.Children.Add(personalFrame);

            // CV card
            var cvFrame = new Frame();
            cvFrame.SetValue(VisualElement.StyleProperty, FindResource("cardButtonStyle"));
            cvFrame.Margin = new Thickness(20d, 10d, 20d, 0d);
            cvFrame.Padding = new Thickness(10d);
            cvFrame.HorizontalOptions = LayoutOptions.FillAndExpand;
            cvFrame.VerticalOptions = LayoutOptions.FillAndExpand;
            cvFrame.HasShadow = true;

            var cvStack = new VerticalStackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Fill,
                Padding = new Thickness(10d),
                Margin = new Thickness(0d, 0d, 0d, 0d),
            };

            var cvTitle = new Label
            {
                Text = "Currículum Vitae",
                FontAttributes = FontAttributes.Bold,
            };
            cvTitle.SetValue(Label.TextColorProperty, FindResource("Secondary"));
            cvTitle.FontSize = 12d;
            cvTitle.Margin = new Thickness(0d, 0d, 0d, 10d);
            cvTitle.HorizontalOptions = LayoutOptions.Start;
            cvStack.Children.Add(cvTitle);

            var cvFileFrame = new Frame
            {
                Margin = new Thickness(0d, 0d, 0d, 0d),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0d),
                VerticalOptions = LayoutOptions.Start,
            };
            cvFileFrame.SetValue(VisualElement.BackgroundColorProperty, FindResource("White"));
            cvFileFrame.BorderColor = Colors.Transparent;

            var cvFileStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0d,
                Margin = new Thickness(0d, -15d, 0d, 0d),
                Padding = new Thickness(0d),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Fill,
            };

            var txtCv = new global::DevExpress.Maui.Editors.TextEdit();
            txtCv.SetValue(VisualElement.StyleProperty, FindResource("TextEditStyle"));
            txtCv.WidthRequest = 305d;
            txtCv.IsErrorIconVisible = false;
            txtCv.BottomTextFontSize = 12d;
            txtCv.Margin = new Thickness(0d, 15d, 0d, 0d);
            txtCv.IsReadOnly = true;
            txtCv.BoxPadding = new Thickness(14d, 16d, 15d, 15d);
            txtCv.HorizontalOptions = LayoutOptions.StartAndExpand;
            txtCv.SetBinding(global::DevExpress.Maui.Editors.EditBase.HelpTextProperty, new Binding("NombreFichero.HelpText"));
            txtCv.SetBinding(global::DevExpress.Maui.Editors.EditBase.ErrorTextProperty, new Binding("ErrorCv"));
            txtCv.SetBinding(global::DevExpress.Maui.Editors.EditBase.HasErrorProperty, new Binding("NombreFichero.IsValid", converter: invertedBoolConverter));
            txtCv.SetBinding(global::DevExpress.Maui.Editors.TextEditBase.TextProperty, new Binding("NombreFichero.Value", BindingMode.TwoWay));
            cvFileStack.Children.Add(txtCv);

            var btnExaminar = new ImageButton { Source = ImageSource.FromFile("cvclip.png") };
            btnExaminar.SetBinding(ImageButton.CommandProperty, new Binding("ExaminarCommand"));
            btnExaminar.Margin = new Thickness(10d);
            btnExaminar.HeightRequest = 25d;
            btnExaminar.WidthRequest = 25d;
            btnExaminar.HorizontalOptions = LayoutOptions.End;
            btnExaminar.VerticalOptions = LayoutOptions.Center;
            cvFileStack.Children.Add(btnExaminar);

            var btnBorrar = new ImageButton { Source = ImageSource.FromFile("borrar.png") };
            btnBorrar.SetBinding(ImageButton.CommandProperty, new Binding("BorrarCommand"));
            btnBorrar.Margin = new Thickness(0d, 10d, 10d, 10d);
            btnBorrar.HeightRequest = 25d;
            btnBorrar.WidthRequest = 25d;
            btnBorrar.HorizontalOptions = LayoutOptions.End;
            btnBorrar.VerticalOptions = LayoutOptions.Center;
            cvFileStack.Children.Add(btnBorrar);

            cvFileFrame.Content = cvFileStack;
            cvStack.Children.Add(cvFileFrame);
            cvFrame.Content = cvStack;
            formStack.Children.Add(cvFrame);

            // Loading popup
            var loadingPopup = new global::DevExpress.Maui.Controls.DXPopup();
            loadingPopup.SetBinding(global::DevExpress.Maui.Controls.DXPopup.IsOpenProperty, new Binding("IsBusy"));
            Grid.SetRow(loadingPopup, 2);
            loadingPopup.CloseOnScrimTap = true;
            loadingPopup.HorizontalOptions = LayoutOptions.FillAndExpand;
            loadingPopup.CornerRadius = new CornerRadius(20d);
            loadingPopup.BackgroundColor = Colors.White;
            loadingPopup.VerticalAlignment = global::DevExpress.Maui.Controls.PopupVerticalAlignment.Center;
            loadingPopup.AllowScrim = true;
            loadingPopup.AllowShadow = true;
            loadingPopup.Margin = new Thickness(10d);

            var loadingStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Fill,
                Margin = new Thickness(10d),
                Padding = new Thickness(10d),
            };

            var lottieAnimation = new global::SkiaSharp.Extended.UI.Controls.SKLottieView();
            Grid.SetColumn(lottieAnimation, 0);
            Grid.SetColumnSpan(lottieAnimation, 2);
            lottieAnimation.SetValue(global::SkiaSharp.Extended.UI.Controls.SKLottieView.RepeatCountProperty, -1);
            lottieAnimation.HorizontalOptions = LayoutOptions.Center;
            lottieAnimation.VerticalOptions = LayoutOptions.Start;
            lottieAnimation.SetValue(global::SkiaSharp.Extended.UI.Controls.SKLottieView.SourceProperty, new global::SkiaSharp.Extended.UI.Controls.Converters.SKLottieImageSourceConverter().ConvertFromInvariantString("uploading.json"));
            lottieAnimation.HeightRequest = 100d;
            lottieAnimation.WidthRequest = 100d;
            lottieAnimation.Margin = new Thickness(10d, -10d, 10d, 0d);
            loadingStack.Children.Add(lottieAnimation);

            var loadingLabel = new Label();
            loadingLabel.SetValue(Label.TextColorProperty, FindResource("Secondary"));
            loadingLabel.Margin = new Thickness(5d, -15d, 5d, 0d);
            loadingLabel.HorizontalOptions = LayoutOptions.Center;
            loadingLabel.VerticalOptions = LayoutOptions.Start;
            loadingLabel.HorizontalTextAlignment = TextAlignment.Start;
            loadingLabel.FontFamily = "RobotoLight";
            loadingLabel.FontSize = 14d;
            loadingLabel.VerticalTextAlignment = TextAlignment.Center;
            loadingLabel.LineBreakMode = LineBreakMode.TailTruncation;
            loadingLabel.MaxLines = 1;
            loadingLabel.Text = "Un segundo...";
            loadingStack.Children.Add(loadingLabel);

            loadingPopup.Content = loadingStack;
            formStack.Children.Add(loadingPopup);
            popUpCargando = loadingPopup;

            // Submit button
            var btnRegistrarme = new global::DevExpress.Maui.Controls.SimpleButton
            {
                Text = "¡Registrarme!",
                ShowShadow = true,
            };
            btnRegistrarme.SetBinding(global::DevExpress.Maui.Controls.SimpleButton.CommandProperty, new Binding("SubmitCommand"));
            btnRegistrarme.Margin = new Thickness(20d, 10d, 20d, 20d);
            btnRegistrarme.SetValue(global::DevExpress.Maui.Controls.SimpleButton.CornerRadiusProperty, new CornerRadius(10d));
            btnRegistrarme.HorizontalOptions = LayoutOptions.End;
            btnRegistrarme.SetValue(global::DevExpress.Maui.Controls.SimpleButton.TextColorProperty, Colors.White);
            btnRegistrarme.SetValue(global::DevExpress.Maui.Controls.SimpleButton.BorderColorProperty, FindResource("Blue100Accent"));
            btnRegistrarme.WidthRequest = 200d;
            btnRegistrarme.SetValue(VisualElement.BackgroundColorProperty, FindResource("Blue200Accent"));
            formStack.Children.Add(btnRegistrarme);

            var rootStack = new VerticalStackLayout();
            rootStack.Children.Add(headerFrame);
            rootStack.Children.Add(formStack);

            Content = new ScrollView { Content = rootStack };
        }

        /// <summary>
        /// Checks page resources before application resources; an absent key throws, which aborts
        /// InitializeComponent.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            throw new KeyNotFoundException($"StaticResource not found for key {key}");
        }

        private static BindingBase ThemeBinding(Setter setter, object light, object dark)
        {
            var extension = new AppThemeBindingExtension { Light = light, Dark = dark };
            // The extension needs a target to build its binding, so the wrapper reports the setter
            // and its Value property.
            return ((IMarkupExtension<BindingBase>)extension).ProvideValue(new SetterValueTarget(setter));
        }

        private sealed class SetterValueTarget : IServiceProvider, IProvideValueTarget
        {
            private readonly Setter setter;

            public SetterValueTarget(Setter setter)
            {
                this.setter = setter;
            }

            public object TargetObject => setter;

            public object TargetProperty => typeof(Setter).GetProperty(nameof(Setter.Value));

            public object GetService(Type serviceType)
            {
                // Only IProvideValueTarget is served; other requests return null.
                return serviceType == typeof(IProvideValueTarget) ? this : null;
            }
        }
    }
}
#pragma warning restore
