/*
 * Calendar entry whose computed properties turn times and day type into display text and colours.
 * BgColor and the other colour properties read accent resources from the first merged dictionary
 * of Application.Current when TipoDia is blank, so they need a running app holding those keys;
 * otherwise they pick a fixed colour by the TipoSuspensionInactividad code, codes 11 to 19 each
 * having their own.
 */
using Microsoft.Maui.Graphics;

namespace EvvoVan.Models;

public class Calendario
{
    public int Id { get; set; }

    public DateTime StartTime { get; set; }

    public DateTime EndTime { get; set; }

    public string? Subject { get; set; }

    public int LabelId { get; set; }

    public string? Location { get; set; }

    public string? Description { get; set; }

    public bool HayPresencias { get; set; }

    public string? TipoDia { get; set; }

    public string? TipoSuspensionInactividad { get; set; }
    public string? Observaciones { get; set; }

    public string? Mensaje { get; set; }

    public string Horario
    {
        // An exact Subject of "Sin jornada laboral" gives empty text. Equal start and end is an
        // open shift shown as fractional hours of the start, e.g. 07:30 gives 7.5, written in the
        // current culture. Otherwise the text is e.g. "08:00 - 15:00. " followed by Description.
        get => Subject == "Sin jornada laboral" ? "" :(StartTime == EndTime) ?
        "Turno abierto de " + ((double)StartTime.Hour + (StartTime.Minute / 60.0)).ToString() + " horas. " + Description :
        StartTime.ToString("HH:mm") + " - " + EndTime.ToString("HH:mm") + ". " + Description;
    }


    /// <summary>
    /// Styling helpers
    /// </summary>
    public Color BgColor => string.IsNullOrWhiteSpace(TipoDia) ?
        (Color)Microsoft.Maui.Controls.Application.Current!.Resources.MergedDictionaries.ElementAt(0)["Blue400Accent"] :
        Convert.ToInt32(TipoSuspensionInactividad) switch
        {
            11 => new Color(255, 192, 192),
            12 => new Color(255, 128, 128),
            13 => new Color(255, 000, 000),
            14 => new Color(192, 000, 000),
            15 => new Color(128, 000, 000),
            16 => new Color(255, 224, 192),
            17 => new Color(255, 192, 128),
            18 => new Color(255, 128, 000),
            19 => new Color(255, 192, 255),
            _ => new Color(255, 105, 180),
        };

    /// <summary>
    /// Convert.ToInt32 turns a null code into 0, which takes the fallback colour; a non-numeric
    /// code throws FormatException.
    /// </summary>
    public Color TextColor => string.IsNullOrWhiteSpace(TipoDia) ?
        (Color)Microsoft.Maui.Controls.Application.Current!.Resources.MergedDictionaries.ElementAt(0)["Blue100Accent"] :
        Convert.ToInt32(TipoSuspensionInactividad) switch
        {
            11 => new Color(255, 064, 064),
            12 => new Color(255, 085, 085),
            13 => new Color(192, 000, 000),
            14 => new Color(128, 000, 000),
            15 => new Color(064, 000, 000),
            16 => new Color(255, 200, 150),
            17 => new Color(255, 170, 080),
            18 => new Color(200, 100, 000),
            19 => new Color(200, 075, 200),
            _ => new Color(200, 085, 145),
        };

    /// <summary>
    /// White day text on typed days, the resource accent otherwise.
    /// </summary>
    public Color TextDiaColor => string.IsNullOrWhiteSpace(TipoDia) ? (Color)Microsoft.Maui.Controls.Application.Current!.Resources.MergedDictionaries.ElementAt(0)["Blue100Accent"] : new Color(255, 255, 255);

    /// <summary>
    /// Null or whitespace becomes an empty string.
    /// </summary>
    public string TextoTipoDia => string.IsNullOrWhiteSpace(TipoDia) ? "" : TipoDia;

    public Calendario() { }

    public Calendario(string mensaje)
    {
        Mensaje = mensaje;
    }
}
