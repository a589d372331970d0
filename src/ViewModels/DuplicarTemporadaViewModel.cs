/*
 * Row view models for a season-duplication screen: fee types with an old and a new price,
 * campaigns with their options, and matches. Each settable property goes through SetProperty for
 * change notification, and the read-only text and color properties are computed from those values
 * on every read. PartidoEditable keeps its start time in UTC and converts it back to local time
 * only for display.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using ClubManager.Commands;
using ClubManager.Data;
using ClubManager.Models;
using ClubManager.Services;
using Microsoft.EntityFrameworkCore;

namespace ClubManager.ViewModels;

// ── Clases item para las listas editables ────────────────────────────────────

public class TipoAbonoEditable : BaseViewModel
{
    private string _nombre = "";
    private decimal _precioAnterior;
    private decimal _precioNuevo;
    /// <summary>
    /// Every new row starts marked for copying.
    /// </summary>
    private bool _copiar = true;

    public int    IdOrigen       { get; set; }
    public string Nombre         { get => _nombre;         set => SetProperty(ref _nombre, value); }
    public decimal PrecioAnterior { get => _precioAnterior; set => SetProperty(ref _precioAnterior, value); }
    public decimal PrecioNuevo   { get => _precioNuevo;    set => SetProperty(ref _precioNuevo, value); }
    public bool Copiar           { get => _copiar;         set => SetProperty(ref _copiar, value); }

    /// <summary>
    /// N2 always shows two decimals, so 12.5 becomes "€12.50"; the separators follow the current
    /// culture.
    /// </summary>
    public string PrecioAnteriorTexto => $"€{PrecioAnterior:N2}";
    public string DiferenciaTexto
    {
        get
        {
            // With PrecioAnterior 50 and PrecioNuevo 45, diff is -5 and the text is "-€5.00"; with
            // 55 it is "+€5.00". The sign is written by hand, and Math.Abs keeps N2 from adding a
            // second minus.
            var diff = PrecioNuevo - PrecioAnterior;
            if (diff == 0) return "Sin cambios";
            return diff > 0 ? $"+€{diff:N2}" : $"-€{Math.Abs(diff):N2}";
        }
    }
    /// <summary>Color hex: verde = bajada, rojo = subida, gris = sin cambios</summary>
    public string ColorDiferencia
    {
        get
        {
            // Uses the same difference as DiferenciaTexto, so the text and the color always agree
            // for the same prices.
            var diff = PrecioNuevo - PrecioAnterior;
            if (diff == 0) return "#9E9E9E";
            return diff > 0 ? "#F44336" : "#4CAF50";
        }
    }
}

public class CampanaEditable : BaseViewModel
{
    private string _nombre = "";
    private string _descripcion = "";
    private decimal _precio;
    private bool _activa = true;
    private bool _visibleEnWeb = true;
    private string _tipoVariante;
    private int _orden;
    /// <summary>
    /// A row counts as new until EsNueva is set to false, which switches OrigenTexto to "Copiada"
    /// and ColorOrigen to green.
    /// </summary>
    private bool _esNueva = true;

    public int IdOrigen { get; set; }
    public string Nombre { get => _nombre; set => SetProperty(ref _nombre, value); }
    public string Descripcion { get => _descripcion; set => SetProperty(ref _descripcion, value); }
    public decimal Precio { get => _precio; set => SetProperty(ref _precio, value); }
    public bool Activa { get => _activa; set => SetProperty(ref _activa, value); }
    public bool VisibleEnWeb { get => _visibleEnWeb; set => SetProperty(ref _visibleEnWeb, value); }
    public string TipoVariante { get => _tipoVariante; set => SetProperty(ref _tipoVariante, value); }
    public int Orden { get => _orden; set => SetProperty(ref _orden, value); }
    public bool EsNueva { get => _esNueva; set => SetProperty(ref _esNueva, value); }

    /// <summary>
    /// Starts as an empty collection rather than null.
    /// </summary>
    public ObservableCollection<OpcionEditable> Opciones { get; set; } = new();

    public string OrigenTexto => EsNueva ? "Nueva" : "Copiada";
    public string ColorOrigen => EsNueva ? "#2196F3" : "#4CAF50";
}

public class PartidoEditable : BaseViewModel
{
    private string _nombreLocal;
    private string _nombreVisitante;
    private DateTime _fechaHoraInicio;
    private string _jornada;
    private string _competicion;
    private string _estadio;

    public string NombreLocal
    {
        get => _nombreLocal;
        set => SetProperty(ref _nombreLocal, value);
    }

    public string NombreVisitante
    {
        get => _nombreVisitante;
        set => SetProperty(ref _nombreVisitante, value);
    }

    /// <summary>
    /// After construction and after every set, the stored value is in UTC.
    /// </summary>
    public DateTime FechaHoraInicio
    {
        get => _fechaHoraInicio;
        // A local (or unspecified) time is converted to UTC; a UTC value is kept as it is.
        set => SetProperty(ref _fechaHoraInicio, value.Kind == DateTimeKind.Utc ? value : value.ToUniversalTime());
    }

    public string Jornada
    {
        get => _jornada;
        set => SetProperty(ref _jornada, value);
    }

    public string Competicion
    {
        get => _competicion;
        set => SetProperty(ref _competicion, value);
    }

    public string Estadio
    {
        get => _estadio;
        set => SetProperty(ref _estadio, value);
    }

    // Propiedad calculada para mostrar en la UI
    public string PartidoTexto => $"{NombreLocal} vs {NombreVisitante}";
    
    /// <summary>
    /// Converts back to local time for display, so it shows the time that was entered.
    /// </summary>
    public string FechaTexto => FechaHoraInicio.ToLocalTime().ToString("dd/MM/yyyy HH:mm");

    /// <summary>
    /// The constructor assigns the fields directly and bypasses the setters, so it raises no change
    /// notifications and converts the start time to UTC itself.
    /// </summary>
    public PartidoEditable()
    {
        _nombreLocal = "";
        _nombreVisitante = "";
        // Default start is 30 days from today at 18:00 local time, stored as UTC.
        _fechaHoraInicio = DateTime.Today.AddDays(30).AddHours(18).ToUniversalTime();
        _jornada = "";
        _competicion = "";
        _estadio = "";
    }
}
