/*
 * Code-behind for a content view whose constructor only builds the interface declared in its
 * paired XAML.
 */
using EvvoVan.ViewModels.Notificaciones;
using CommunityToolkit.Maui.Animations;
using CommunityToolkit.Maui.Behaviors;
using SkiaSharp.Extended.UI.Controls;

namespace EvvoVan.Controls.SMS;

public partial class ChatsGeneralesContentView : ContentView
{
    public ChatsGeneralesContentView()
    {
        // Named elements from the XAML are not usable until this call has run.
        InitializeComponent();
    }
}
