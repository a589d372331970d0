/*
 * Validates the inputs, loads every existing code, builds Cantidad new passes of the selected type
 * for this season, saves them together, logs the batch and closes the dialog. The pass types load
 * asynchronously at construction: only active types of this season are listed, ordered by name,
 * and the first one is preselected. The Generando flag spans a run and feeds the generate
 * command's can-execute predicate.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using ClubManager.Commands;
using ClubManager.Data;
using ClubManager.Models;
using Microsoft.EntityFrameworkCore;

namespace ClubManager.ViewModels;

/// <summary>
/// Creates a batch of Activo passes for one season and pass type, each with a code unique across
/// all seasons, as the unique index on Bonos.CodigoBarras requires.
/// </summary>
public class BonosGenerarViewModel : BaseViewModel
{
    private readonly Temporada _temporada;

    private ObservableCollection<TipoBono> _tiposBono = new();
    public ObservableCollection<TipoBono> TiposBono
    {
        get => _tiposBono;
        set => SetProperty(ref _tiposBono, value);
    }

    private TipoBono? _tipoBonoSeleccionado;
    public TipoBono? TipoBonoSeleccionado
    {
        get => _tipoBonoSeleccionado;
        set => SetProperty(ref _tipoBonoSeleccionado, value);
    }

    /// <summary>
    /// Generar accepts only values from 1 to 5000.
    /// </summary>
    private int _cantidad = 10;
    public int Cantidad
    {
        get => _cantidad;
        set => SetProperty(ref _cantidad, value);
    }

    private string _prefijo = "BONO";
    public string Prefijo
    {
        get => _prefijo;
        // The setter upper-cases but does not trim; null becomes "".
        set => SetProperty(ref _prefijo, value?.ToUpperInvariant() ?? "");
    }

    private bool _generando;
    public bool Generando
    {
        get => _generando;
        set => SetProperty(ref _generando, value);
    }

    private string _statusMessage = "";
    public string StatusMessage
    {
        get => _statusMessage;
        set => SetProperty(ref _statusMessage, value);
    }

    public ICommand GenerarCommand { get; }
    public ICommand CancelarCommand { get; }

    public Action<bool>? CloseAction { get; set; }

    public BonosGenerarViewModel(Temporada temporada)
    {
        _temporada = temporada;
        // The predicate returns false while Generando is true, so a batch in progress cannot be
        // started again.
        GenerarCommand = new RelayCommand(Generar, () => !Generando);
        CancelarCommand = new RelayCommand(Cancelar);
        _ = CargarTiposAsync();
    }

    private async Task CargarTiposAsync()
    {
        try
        {
            using var db = new ClubDbContext();
            // No tracking is needed because the types are only read for Id, MaxUsos and Nombre.
            var tipos = await db.TiposBono
                .AsNoTracking()
                .Where(t => t.TemporadaId == _temporada.Id && t.Activo)
                .OrderBy(t => t.Nombre)
                .ToListAsync();

            Application.Current.Dispatcher.Invoke(() =>
            {
                TiposBono = new ObservableCollection<TipoBono>(tipos);
                if (TiposBono.Count > 0)
                    TipoBonoSeleccionado = TiposBono[0];
            });
        }
        catch (Exception ex)
        {
            MessageBox.Show("Error al cargar tipos de bono: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    private async void Generar()
    {
        if (TipoBonoSeleccionado == null)
        {
            MessageBox.Show("Selecciona un tipo de bono.", "Validación", MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }
        // The range check blocks zero, negative and very large batches before any database work
        // starts.
        if (Cantidad < 1 || Cantidad > 5000)
        {
            MessageBox.Show("La cantidad debe estar entre 1 y 5000.", "Validación", MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }
        if (string.IsNullOrWhiteSpace(Prefijo))
        {
            MessageBox.Show("El prefijo es obligatorio.", "Validación", MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        Generando = true;
        StatusMessage = "Generando bonos…";

        try
        {
            using var db = new ClubDbContext();
            // All codes from every season go into a case-insensitive set, so "bono-3f9a0c12"
            // counts as taken for "BONO-3F9A0C12".
            var codigosExistentes = (await db.Bonos
                .Select(b => b.CodigoBarras)
                .ToListAsync())
                .ToHashSet(StringComparer.OrdinalIgnoreCase);

            var bonosNuevos = new List<Bono>();
            // Trimming here covers spaces that the setter keeps; for example " bono " becomes
            // "BONO".
            var prefijoBase = Prefijo.Trim().ToUpperInvariant();

            // Each code is prefix, dash and the first 8 hex digits of a new GUID, for example
            // "BONO-3F9A0C12"; redraws until the code is unused.
            for (int i = 0; i < Cantidad; i++)
            {
                string codigo;
                do
                {
                    // Eight hex digits give 16^8 = 4,294,967,296 possible suffixes per prefix, so
                    // a redraw is rarely needed.
                    var uid = Guid.NewGuid().ToString("N")[..8].ToUpperInvariant();
                    codigo = $"{prefijoBase}-{uid}";
                } while (codigosExistentes.Contains(codigo));

                // Adding the new code to the set keeps later iterations of the same batch from
                // reusing it.
                codigosExistentes.Add(codigo);
                // UsosTotales is copied from the type's MaxUsos at creation, so later changes to
                // the type do not alter existing passes.
                bonosNuevos.Add(new Bono
                {
                    TipoBonoId = TipoBonoSeleccionado.Id,
                    TemporadaId = _temporada.Id,
                    CodigoBarras = codigo,
                    UsosTotales = TipoBonoSeleccionado.MaxUsos,
                    UsosConsumidos = 0,
                    Estado = EstadoBono.Activo,
                    FechaCreacion = DateTime.UtcNow
                });
            }

            // The whole batch is written in one SaveChangesAsync call. On relational providers, EF
            // Core wraps that call in a transaction by default.
            db.Bonos.AddRange(bonosNuevos);
            await db.SaveChangesAsync();

            // No entity id is passed because the entry covers the whole batch.
            await Services.HistorialService.LogAsync(
                $"Generados {bonosNuevos.Count} bonos de tipo '{TipoBonoSeleccionado.Nombre}'",
                "Bonos", "Bono");

            Application.Current.Dispatcher.Invoke(() =>
            {
                StatusMessage = $"✅ {bonosNuevos.Count} bono(s) generado(s) correctamente";
                MessageBox.Show(
                    $"Se han generado {bonosNuevos.Count} bono(s) de tipo '{TipoBonoSeleccionado.Nombre}'.",
                    "Generación completada", MessageBoxButton.OK, MessageBoxImage.Information);
                CloseAction?.Invoke(true);
            });
        }
        catch (Exception ex)
        {
            // On failure the dialog stays open with an error status; the entered values remain for
            // another attempt.
            Application.Current.Dispatcher.Invoke(() =>
            {
                StatusMessage = "Error al generar";
                MessageBox.Show("Error al generar bonos: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            });
        }
        finally
        {
            // This runs after success or failure, so the generate command becomes available again.
            Generando = false;
        }
    }

    /// <summary>
    /// Closes with false, so the caller knows nothing was generated.
    /// </summary>
    private void Cancelar() => CloseAction?.Invoke(false);
}
