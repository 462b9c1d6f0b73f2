/*
 * Observable descendant record. The CommunityToolkit generator turns each [ObservableProperty]
 * field into a property that raises change notifications, for example numero into Numero.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Maui.Controls;
using System.Reflection.Metadata;

namespace EvvoVan.Models
{
    public partial class Descendiente : ObservableObject
    {
        [ObservableProperty]
        public short numero;
        [ObservableProperty]
        public short? fechaNacimiento;          // Año
        [ObservableProperty]
        public short? fechaAcogida;             // Año
        [ObservableProperty]
        public short discapacidad;
        [ObservableProperty]
        public bool movilidadReducida;
        [ObservableProperty]
        public bool computo;
        [ObservableProperty]
        public string mensaje;

        /// <summary>
        /// Maps Discapacidad to a label: 0, 1 and 2 give the three texts, and any other value, such
        /// as 5, gives an empty string. The label is computed on each read.
        /// </summary>
        public string sDiscap
        {
            get
            {
                switch (Discapacidad)
                {
                    case 0:
                        return "Sin discapacidad";
                    case 1:
                        return "Discap. entre 33% - 65%";
                    case 2:
                        return "Discap. superior o igual al 65%";
                    default:
                        return "";
                }
            }
        }
        public Descendiente() { }

        /// <summary>
        /// Copy constructor that copies every value except mensaje through the generated
        /// properties. All of them are value types, so later changes to either instance do not
        /// affect the other.
        /// </summary>
        public Descendiente(Descendiente desc)
        {
            this.Numero = desc.Numero;
            this.FechaNacimiento = desc.FechaNacimiento;
            this.FechaAcogida = desc.FechaAcogida;
            this.Discapacidad = desc.Discapacidad;
            this.MovilidadReducida = desc.MovilidadReducida;
            this.Computo = desc.Computo;
        }
    }
}
