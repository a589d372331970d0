/*
 * Creates or edits a season's bono type from a dialog. The constructor copies an existing TipoBono
 * into bindable properties, or keeps the field defaults for a new one. Guardar validates those
 * values, writes them through a fresh ClubDbContext, logs the change and closes the dialog with
 * true. Cancelar closes it with false. Updates reload the row by Id, so the instance passed in is
 * not modified. Closing happens only if the view has set CloseAction.
 */
using System;
using System.Windows;
using System.Windows.Input;
using ClubManager.Commands;
using ClubManager.Data;
using ClubManager.Models;
using ClubManager.Services;

namespace ClubManager.ViewModels;

public class TipoBonoEditViewModel : BaseViewModel
{
    private readonly Temporada _temporada;
    private readonly TipoBono? _tipoBonoOriginal;
    /// <summary>
    /// Fixed in the constructor; it picks insert or lookup in Guardar and the wording of Titulo and
    /// the history entry.
    /// </summary>
    private bool _esNuevo;

    private string _nombre = "";
    private string _descripcion = "";
    private decimal _precio;
    private int _maxUsos = 1;
    private DateTime? _fechaValidezDesde;
    private DateTime? _fechaValidezHasta;
    private bool _activo = true;
    private string _color = "#22c55e";
    private string _icono = "🎫";

    public string Titulo => _esNuevo ? "Nuevo Tipo de Bono" : "Editar Tipo de Bono";

    public string Nombre { get => _nombre; set => SetProperty(ref _nombre, value); }
    public string Descripcion { get => _descripcion; set => SetProperty(ref _descripcion, value); }
    public decimal Precio { get => _precio; set => SetProperty(ref _precio, value); }
    public int MaxUsos { get => _maxUsos; set => SetProperty(ref _maxUsos, value); }
    public DateTime? FechaValidezDesde { get => _fechaValidezDesde; set => SetProperty(ref _fechaValidezDesde, value); }
    public DateTime? FechaValidezHasta { get => _fechaValidezHasta; set => SetProperty(ref _fechaValidezHasta, value); }
    public bool Activo { get => _activo; set => SetProperty(ref _activo, value); }
    public string Color { get => _color; set => SetProperty(ref _color, value); }
    public string Icono { get => _icono; set => SetProperty(ref _icono, value); }

    public ICommand GuardarCommand { get; }
    public ICommand CancelarCommand { get; }

    public Action<bool>? CloseAction { get; set; }

    public TipoBonoEditViewModel(Temporada temporada, TipoBono? tipoBono = null)
    {
        _temporada = temporada;
        _tipoBonoOriginal = tipoBono;
        // A null tipoBono means create mode.
        _esNuevo = tipoBono == null;

        if (tipoBono != null)
        {
            Nombre = tipoBono.Nombre;
            // A null description shows as an empty box; Guardar turns blank text back into null.
            Descripcion = tipoBono.Descripcion ?? "";
            Precio = tipoBono.Precio;
            MaxUsos = tipoBono.MaxUsos;
            FechaValidezDesde = tipoBono.FechaValidezDesde;
            FechaValidezHasta = tipoBono.FechaValidezHasta;
            Activo = tipoBono.Activo;
            // The fallbacks match the field defaults, so a missing colour or icon looks the same
            // as on a new bono.
            Color = tipoBono.Color ?? "#22c55e";
            Icono = tipoBono.Icono ?? "🎫";
        }

        GuardarCommand = new RelayCommand(Guardar);
        CancelarCommand = new RelayCommand(Cancelar);
    }

    /// <summary>
    /// async void, so nothing awaits it; all validation runs before any database work, and database
    /// failures are reported by the catch below.
    /// </summary>
    private async void Guardar()
    {
        if (string.IsNullOrWhiteSpace(Nombre))
        {
            MessageBox.Show("El nombre es obligatorio.", "Validación", MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        // Zero or negative counts are rejected; Precio and the order of the two validity dates are
        // not checked.
        if (MaxUsos < 1)
        {
            MessageBox.Show("El máximo de usos debe ser al menos 1.", "Validación", MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        try
        {
            using var db = new ClubDbContext();

            TipoBono entidad;
            if (_esNuevo)
            {
                entidad = new TipoBono { TemporadaId = _temporada.Id };
                db.TiposBono.Add(entidad);
            }
            else
            {
                // Loads the tracked row in this context by Id. If the row no longer exists, this
                // throws and the user sees "Error al guardar: Tipo de bono no encontrado."
                entidad = await db.TiposBono.FindAsync(_tipoBonoOriginal!.Id)
                    ?? throw new InvalidOperationException("Tipo de bono no encontrado.");
            }

            // For example, "  Bono 10 " is stored as "Bono 10".
            entidad.Nombre = Nombre.Trim();
            entidad.Descripcion = string.IsNullOrWhiteSpace(Descripcion) ? null : Descripcion.Trim();
            entidad.Precio = Precio;
            entidad.MaxUsos = MaxUsos;
            // The picked day is relabelled as UTC, as Npgsql needs for timestamp with time zone.
            entidad.FechaValidezDesde = FechaValidezDesde.HasValue ? DateTime.SpecifyKind(FechaValidezDesde.Value, DateTimeKind.Utc) : null;
            entidad.FechaValidezHasta = FechaValidezHasta.HasValue ? DateTime.SpecifyKind(FechaValidezHasta.Value, DateTimeKind.Utc) : null;
            entidad.Activo = Activo;
            entidad.Color = Color;
            entidad.Icono = Icono;

            // Saving before logging means a new row's Id is known when it is passed as entidadId.
            await db.SaveChangesAsync();

            await HistorialService.LogAsync(
                $"Tipo de bono {(_esNuevo ? "creado" : "actualizado")}: {entidad.Nombre}",
                tipoAccion: "Bonos",
                entidad: "TipoBono",
                entidadId: entidad.Id);

            // True tells the view the bono was saved. This line runs only when both saving and
            // logging succeed; any exception keeps the dialog open.
            CloseAction?.Invoke(true);
        }
        catch (Exception ex)
        {
            MessageBox.Show($"Error al guardar: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    private void Cancelar()
    {
        // False means nothing was written.
        CloseAction?.Invoke(false);
    }
}
