/*
 * Describes one menu entry by id, title, subtitle and icon, and keeps the entry's target as a
 * System.Type rather than an instance.
 */
using System;

namespace EvvoVan.Models.CustomModels
{
    public class MenuPageMenuCustomItem
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string Subtitle { get; set; }
        public string Icon { get; set; }
        public Type TargetType { get; set; }
    }
}
