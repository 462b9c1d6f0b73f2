/*
 * Code-behind for a MAUI content view; the constructor builds its layout from the paired XAML
 * through InitializeComponent.
 */
using EvvoVan.ViewModels.Documentos;

namespace EvvoVan.Controls.Documentos;

public partial class CertificadoIRPFContentView : ContentView
{
    #region Constructadores
    public CertificadoIRPFContentView()
	{
		InitializeComponent();
    }
    #endregion
}
