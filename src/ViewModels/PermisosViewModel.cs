using System.Collections.ObjectModel;
using MaterialDesignThemes.Wpf;
using System.Windows.Media;
using System.Windows;
using System.Text.Json;
using ClubManager.Models;
using ClubManager.Data;
using ClubManager.Services;

namespace ClubManager.ViewModels
{
    /// <summary>
    /// One section of the permissions grid, made of a name, an icon and its permission rows;
    /// sections are visible unless Visible is set to false.
    /// </summary>
    public sealed class PermisoSeccion
    {
        public string Nombre { get; init; } = string.Empty;
        public PackIconKind Icono { get; init; } = PackIconKind.Group;
        public ObservableCollection<PermisoItem> Permisos { get; init; } = new();
        public bool Visible { get; init; } = true;
    }

    /// <summary>
    /// One column of the permissions grid, holding the header icon and brush and its own set of
    /// sections.
    /// </summary>
    public sealed class PermisoColumna
    {
        public string Nombre { get; init; } = string.Empty;
        public PackIconKind Icono { get; init; } = PackIconKind.AccountGroup;
        public Brush HeaderBrush { get; init; } = Brushes.Gray;
        public ObservableCollection<PermisoSeccion> Secciones { get; init; } = new();
    }
}
