/*
 * Plain header model holding client, client centre and responsible codes with their names, plus
 * schedule, line, date and two flags.
 */
namespace EvvoVan.Models;

public class CabeceraParteProduccion
{
    public string? Titulo { get; set; }

    public int Cliente { get; set; }
    public string? NombreCliente { get; set; }

    public int CentroCliente { get; set; }
    public string? NombreCentroCliente { get; set; }

    public int Responsable { get; set; }
    public string? NombreResponsable { get; set; }

    public int Cuadrante { get; set; }

    public int Linea { get; set; }

    public DateTime Fecha { get; set; }

    public bool DiaCerrado { get; set; }

    public bool TrabajadorGrabaProduccion { get; set; }

    public string? Mensaje { get; set; }

    public CabeceraParteProduccion() { }

    /// <summary>
    /// Sets only Mensaje; numbers stay zero, Fecha stays DateTime.MinValue and the flags stay
    /// false.
    /// </summary>
    public CabeceraParteProduccion(string mensaje)
    {
        Mensaje = mensaje;
    }
}
