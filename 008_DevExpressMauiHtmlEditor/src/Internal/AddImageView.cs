/*
 * Builds the image insertion form as a vertical list of two tappable rows: one takes a photo and
 * one picks from the library. Each row's tap command is bound by name, so a row acts only when its
 * BindingContext exposes ShowPhotoPickerCommand or ShowImagePickerCommand, as AddImageViewModel
 * does.
 */
using System.Windows.Input;
using DevExpress.Maui.Editors;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace DevExpress.Maui.HtmlEditor.Internal {
    public class AddImageView : VerticalStackLayout, IHtmlEditForm {
        public AddImageView() {
            CreateForm();
        }

        public string Title => HtmlEditLocalizer.GetString(HtmlEditStringId.InsertImage_Title);
        /// <summary>
        /// Null means the form has no apply step; the two rows carry their own actions.
        /// </summary>
        ICommand IHtmlEditForm.ApplyCommand => null;

        void CreateForm() {
            Padding = new Thickness(0, 0);
            var itemPadding = new Thickness(16, 10);

            var takePhotoItem = new FormItem {
                InlineContent = HtmlEditLocalizer.GetString(HtmlEditStringId.InsertImage_TakePhoto),
                ImageSource = new FileImageSource { File = "dxre_photo.png" },
                AllowTap = true,
                Padding = itemPadding,
                HorizontalSpacing = 16
            };
            // The binding has no explicit source, so it resolves against whatever BindingContext
            // the row inherits from this layout.
            takePhotoItem.SetBinding(FormItemBase.TapCommandProperty, new Binding("ShowPhotoPickerCommand"));

            var uploadFromLibraryItem = new FormItem {
                InlineContent = HtmlEditLocalizer.GetString(HtmlEditStringId.InsertImage_UploadFromLibrary),
                ImageSource = new FileImageSource { File = "dxre_picture.png" },
                AllowTap = true,
                Padding = itemPadding,
                HorizontalSpacing = 16
            };
            uploadFromLibraryItem.SetBinding(FormItemBase.TapCommandProperty, new Binding("ShowImagePickerCommand"));

            Add(takePhotoItem);
            Add(uploadFromLibraryItem);
        }
    }
}
