/*
 * Describes which columns a printed list shows and how its page is laid out. PrintColumnDefinition
 * is the observable column the UI binds to, while PrintColumnSaved keeps only its Key, IsSelected
 * and Order for storage. ListPrintSectionConfig pairs those saved columns with paper, font, margin
 * and header or footer options for one ListPrintSection, and ListPrintConfigStore holds such
 * configs by string key.
 */
using ClubManager.ViewModels;
using System;
using System.Collections.Generic;

namespace ClubManager.Models
{
    public class PrintColumnDefinition : BaseViewModel
    {
        public string Key { get; set; } = "";
        public string DisplayName { get; set; } = "";
        public string Category { get; set; } = "General";

        private bool _isSelected;
        public bool IsSelected
        {
            get => _isSelected;
            // SetProperty returns true only when the value actually changes, so setting IsSelected
            // to its current value raises neither PropertyChanged nor SelectionChanged.
            set { if (SetProperty(ref _isSelected, value)) SelectionChanged?.Invoke(); }
        }

        private int _order;
        public int Order
        {
            get => _order;
            set => SetProperty(ref _order, value);
        }

        /// <summary>Si true, esta columna muestra datos de una campaña mensual (ej: Junio 25)</summary>
        public bool IsCampaignColumn { get; set; } = false;

        /// <summary>Id de la campaña de precio asociada (solo para IsCampaignColumn = true)</summary>
        public int? CampaignId { get; set; } = null;

        /// <summary>
        /// Carries no arguments, so a handler must read IsSelected from the column itself.
        /// </summary>
        public event Action? SelectionChanged;
    }

    public class ListPrintSectionConfig
    {
        public ListPrintSection Section { get; set; }
        public List<PrintColumnSaved> Columns { get; set; } = new();
        public string Orientacion { get; set; } = "Horizontal";
        public string TamañoPapel { get; set; } = "A4";
        public double FontSizeTabla { get; set; } = 9;
        public double FontSizeEncabezado { get; set; } = 12;
        public bool IncluirFiltrosEnCabecera { get; set; } = true;
        public bool IncluirTotalEnPie { get; set; } = true;
        public bool IncluirFechaHora { get; set; } = true;
        public bool IncluirNombreClub { get; set; } = true;
        public double MargenIzquierdo { get; set; } = 40;
        public double MargenSuperior { get; set; } = 40;
        public double MargenDerecho { get; set; } = 40;
        public double MargenInferior { get; set; } = 40;
        public DateTime LastModified { get; set; } = DateTime.UtcNow;
    }

    public class PrintColumnSaved
    {
        public string Key { get; set; } = "";
        public bool IsSelected { get; set; }
        public int Order { get; set; }
    }

    public class ListPrintConfigStore
    {
        /// <summary>
        /// Starts empty, so a section that was never stored has no entry here.
        /// </summary>
        public Dictionary<string, ListPrintSectionConfig> Sections { get; set; } = new();
    }
}
