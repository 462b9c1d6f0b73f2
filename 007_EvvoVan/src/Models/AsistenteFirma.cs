/*
 * Plain bag of titles, texts and colours for document-signing screens, grouped by name prefix:
 * FirmaDocs, FirmaDocsRel, FirmaDocsRecMed and FirmaDocsPDF. Despite the toolkit import it is not
 * observable, so changes raise no notifications; Activo is the only non-string value.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace EvvoVan.Models;

public class AsistenteFirma
{
    public bool Activo { get; set; }

    public string? FirmaDocsTitulo { get; set; }

    public string? FirmaDocsTexto { get; set; }

    /// <summary>
    /// Colours are kept as strings; nothing here parses or checks them.
    /// </summary>
    public string? FirmaDocsTituloColor { get; set; }

    public string? FirmaDocsTextoColor { get; set; }

    public string? FirmaDocsRelTitulo { get; set; }

    public string? FirmaDocsRelTextoPaso1 { get; set; }

    public string? FirmaDocsRelTextoPaso2 { get; set; }

    /// <summary>
    /// Step three has one text for before and one for after a code is sent; their colours use the
    /// shorter names ending in EnvioCodFirmaColor.
    /// </summary>
    public string? FirmaDocsRelTextoPaso3AntesEnvioCodigo { get; set; }

    public string? FirmaDocsRelTextoPaso3DespuesEnvioCodigo { get; set; }

    public string? FirmaDocsRelInfoEnvioCodigo { get; set; }

    public string? FirmaDocsRelTituloDespuesFirma { get; set; }

    public string? FirmaDocsRelTextoDespuesFirma { get; set; }

    public string? FirmaDocsRelTituloErrorFirma { get; set; }

    public string? FirmaDocsRelTextoErrorFirma { get; set; }

    /// <summary>
    /// Three colours, one each for the Pendiente, Aceptado and Rechazado states.
    /// </summary>
    public string? FirmaDocsRelPendienteColor { get; set; }

    public string? FirmaDocsRelAceptadoColor { get; set; }

    public string? FirmaDocsRelRechazadoColor { get; set; }

    public string? FirmaDocsRelTituloColor { get; set; }

    public string? FirmaDocsRelTituloDespuesFirmaColor { get; set; }

    public string? FirmaDocsRelTextoDespuesFirmaColor { get; set; }

    public string? FirmaDocsRelTituloErrorFirmaColor { get; set; }
    
    public string? FirmaDocsRelTextoErrorFirmaColor { get; set; }

    public string? FirmaDocsRelTextoPaso1Color { get; set; }

    public string? FirmaDocsRelTextoPaso2Color { get; set; }

    public string? FirmaDocsRelTextoPaso3AntesEnvioCodFirmaColor { get; set; }

    public string? FirmaDocsRelTextoPaso3DespuesEnvioCodFirmaColor { get; set; }

    public string? FirmaDocsRecMedTitulo { get; set; }

    public string? FirmaDocsRecMedTexto { get; set; }

    public string? FirmaDocsRecMedTituloColor { get; set; }

    public string? FirmaDocsRecMedTextoColor { get; set; }

    public string? FirmaDocsPDFTitulo { get; set; }

    /// <summary>
    /// The PDF group has one title and two texts, Aceptado and Pendiente, each with its own colour.
    /// </summary>
    public string? FirmaDocsPDFTextoAceptado { get; set; }

    public string? FirmaDocsPDFTextoPendiente { get; set; }

    public string? FirmaDocsPDFTituloColor { get; set; }

    public string? FirmaDocsPDFTextoAceptadoColor { get; set; }

    public string? FirmaDocsPDFTextoPendienteColor { get; set; }

    /// <summary>
    /// No constructor sets Mensaje; it stays null unless assigned.
    /// </summary>
    public string? Mensaje { get; set; }

    public AsistenteFirma() { }
}
