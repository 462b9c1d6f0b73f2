/*
 * Holds an id, caption and MAUI Color for one day type; Color is null until set.
 */
using Microsoft.Maui.Graphics;

namespace EvvoVan.Models
{
    public class TipoDia
    {
        public int Id { get; set; }
        public string Caption { get; set; }
        public Color Color { get; set; }
        public TipoDia()
        {
        }
    }
}
