/*
 * Observable ascendant record whose generated properties, such as Numero, notify bound views on
 * change; sDiscap turns the disability code into a label.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace EvvoVan.Models;

public partial class Ascendiente : ObservableObject
{
    [ObservableProperty]
    public short numero;

    [ObservableProperty]
    public short? fechaNacimiento;

    [ObservableProperty]
    public short discapacidad;

    [ObservableProperty]
    public bool movilidadReducida;

    [ObservableProperty]
    public short convivencia;

    [ObservableProperty]
    public string? mensaje;

    public string sDiscap
    {
        // Codes 0, 1 and 2 have labels; any other value, e.g. 5, gives an empty string.
        get => Discapacidad switch
        {
            0 => "Sin discapacidad",
            1 => "Discap. entre 33% - 65%",
            2 => "Discap. superior o igual al 65%",
            _ => "",
        };
    }
    public Ascendiente() { }

    /// <summary>
    /// Copies every field except Mensaje, which stays null in the copy.
    /// </summary>
    public Ascendiente(Ascendiente asc)
    {
        Numero = asc.Numero;
        FechaNacimiento = asc.FechaNacimiento;
        Discapacidad = asc.Discapacidad;
        MovilidadReducida = asc.MovilidadReducida;
        Convivencia = asc.Convivencia;
    }
}
