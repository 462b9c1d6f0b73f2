using Microsoft.Maui.Controls;

namespace DevExpress.Maui.HtmlEditor.Internal {
    public class AddImageViewModel : HtmlEditViewModelBase {
        public AddImageViewModel() : base() {

        }

        /// <summary>
        /// A new Command is created on each read, so bindings resolve a fresh instance each time.
        /// </summary>
        public Command ShowImagePickerCommand => new Command(ShowImagePicker);

        public Command ShowPhotoPickerCommand => new Command(ShowPhotoPicker);

        async void ShowPhotoPicker(object obj) {
            // The form closes before the camera opens, and the close is not awaited. With no
            // HtmlEdit nothing is opened.
            HtmlEdit?.FormTracker?.CloseAsync(null);
            if (HtmlEdit != null) await HtmlEdit.ShowPhotoPickerAsync();
        }

        async void ShowImagePicker(object obj) {
            var htmlEdit = HtmlEdit;
            var tracker = htmlEdit?.FormTracker;
            if(htmlEdit != null && tracker != null) {
                // The picker runs first and the form closes afterwards. This is the opposite order
                // from the photo path.
                await htmlEdit.ShowImagePickerAsync();
                await tracker.CloseAsync(null);
            }
        }
    }
}
