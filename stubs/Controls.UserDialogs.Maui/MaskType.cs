// Stand-in for Controls.UserDialogs.Maui's MaskType (package not served here): the backdrop behind a loading dialog.
namespace Controls.UserDialogs.Maui;

public enum MaskType
{
    Black
}
