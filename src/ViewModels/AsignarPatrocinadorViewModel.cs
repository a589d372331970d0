/*
 * Manages which sponsors are assigned to one field banner: it lists the active sponsors of the
 * banner's season and the banner's existing assignments, and lets the user add, remove or edit
 * assignments. Every database operation opens its own short-lived ClubDbContext, so the entities
 * shown in the lists are detached from the context that later saves them. Each command writes its
 * change, records an entry through HistorialService, and then calls LoadData, which refetches both
 * lists and reapplies the search text. The constructor has to create both collections before
 * LoadData runs, because LoadData clears and refills them rather than replacing them.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ClubManager.Commands;
using ClubManager.Data;
using ClubManager.Models;
using ClubManager.Services;
using ClubManager.Views;
using Microsoft.EntityFrameworkCore;

namespace ClubManager.ViewModels;

public class AsignarPatrocinadorViewModel : BaseViewModel
{
    private readonly Window _window;
    /// <summary>
    /// Supplies Id for the assignment query and for new rows, TemporadaId for the sponsor query,
    /// PrecioPorMes as the default monthly amount, and Nombre for the title and the log text.
    /// </summary>
    private readonly LonaCampo _lonaCampo;

    private ObservableCollection<Patrocinador> _patrocinadoresDisponibles;
    /// <summary>
    /// Holds the unfiltered result of the last load; ApplySearchFilter rebuilds
    /// PatrocinadoresDisponibles from this list, so clearing the search text brings every loaded
    /// sponsor back.
    /// </summary>
    private List<Patrocinador> _todosDisponibles = new();
    private ObservableCollection<LonaPatrocinador> _patrocinadoresAsignados;
    private Patrocinador _selectedPatrocinadorDisponible;
    private LonaPatrocinador _selectedPatrocinadorAsignado;
    private string _searchText = "";
    private string _windowTitle;

    public AsignarPatrocinadorViewModel(Window window, LonaCampo lonaCampo)
    {
        _window = window;
        _lonaCampo = lonaCampo;

        _patrocinadoresDisponibles = new ObservableCollection<Patrocinador>();
        _patrocinadoresAsignados = new ObservableCollection<LonaPatrocinador>();

        _windowTitle = $"Gestión de Patrocinadores - {lonaCampo.Nombre}";

        InitializeCommands();
        // LoadData is async void and is not awaited, so the constructor returns with empty lists
        // that fill in once the queries finish.
        LoadData();
    }

    #region Propiedades

    public ObservableCollection<Patrocinador> PatrocinadoresDisponibles
    {
        get => _patrocinadoresDisponibles;
        set => SetProperty(ref _patrocinadoresDisponibles, value);
    }

    public ObservableCollection<LonaPatrocinador> PatrocinadoresAsignados
    {
        get => _patrocinadoresAsignados;
        set => SetProperty(ref _patrocinadoresAsignados, value);
    }

    public Patrocinador SelectedPatrocinadorDisponible
    {
        get => _selectedPatrocinadorDisponible;
        set => SetProperty(ref _selectedPatrocinadorDisponible, value);
    }

    public LonaPatrocinador SelectedPatrocinadorAsignado
    {
        get => _selectedPatrocinadorAsignado;
        set => SetProperty(ref _selectedPatrocinadorAsignado, value);
    }

    public string SearchText
    {
        get => _searchText;
        set
        {
            // The filter runs on every assignment, even when the value is unchanged, because it is
            // called after SetProperty without any condition.
            SetProperty(ref _searchText, value);
            ApplySearchFilter();
        }
    }

    public string WindowTitle
    {
        get => _windowTitle;
        set => SetProperty(ref _windowTitle, value);
    }

    #endregion

    #region Comandos

    public ICommand AsignarPatrocinadorCommand { get; private set; }
    public ICommand QuitarPatrocinadorCommand { get; private set; }
    public ICommand EditarAsignacionCommand { get; private set; }
    public ICommand CerrarCommand { get; private set; }

    private void InitializeCommands()
    {
        // Each command is enabled only while its list has a selection; the execute methods still
        // check for null themselves.
        AsignarPatrocinadorCommand = new RelayCommand(
            execute: AsignarPatrocinador,
            canExecute: () => SelectedPatrocinadorDisponible != null);

        QuitarPatrocinadorCommand = new RelayCommand(
            execute: QuitarPatrocinador,
            canExecute: () => SelectedPatrocinadorAsignado != null);

        EditarAsignacionCommand = new RelayCommand(
            execute: EditarAsignacion,
            canExecute: () => SelectedPatrocinadorAsignado != null);

        CerrarCommand = new RelayCommand(() => _window.Close());
    }

    #endregion

    #region Métodos de Comandos

    private async void AsignarPatrocinador()
    {
        if (SelectedPatrocinadorDisponible == null) return;

        try
        {
            // The duplicate check below looks only at the in-memory assigned list, and only at
            // rows with Activa set, so a sponsor whose earlier assignment is inactive can be
            // assigned again.
            using var context = new ClubDbContext();
            
            // Verificar si ya está asignado
            if (PatrocinadoresAsignados.Any(p => p.PatrocinadorId == SelectedPatrocinadorDisponible.Id && p.Activa))
            {
                MessageBox.Show("Este patrocinador ya está asignado a esta lona.", "Patrocinador Ya Asignado", 
                    MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            // A new assignment starts now and ends one year later, charges the banner's current
            // monthly price, starts unpaid, and takes a snapshot of the sponsor's contact person,
            // email and phone.
            var nuevaAsignacion = new LonaPatrocinador
            {
                PatrocinadorId = SelectedPatrocinadorDisponible.Id,
                LonaCampoId = _lonaCampo.Id,
                FechaInicio = DateTime.UtcNow,
                FechaFin = DateTime.UtcNow.AddYears(1), // Por defecto 1 año
                MontoMensual = _lonaCampo.PrecioPorMes,
                Activa = true,
                EstaPagado = false,
                FechaCreacion = DateTime.UtcNow,
                
                // Copiar datos del responsable
                PersonaContacto = SelectedPatrocinadorDisponible.PersonaContacto,
                Email = SelectedPatrocinadorDisponible.Email,
                Telefono = SelectedPatrocinadorDisponible.Telefono
            };

            context.LonasPatrocinador.Add(nuevaAsignacion);
            // The generated key is on nuevaAsignacion only after saving, which is why the history
            // entry is written after SaveChangesAsync.
            await context.SaveChangesAsync();

            await HistorialService.LogAsync(
                $"Patrocinador {SelectedPatrocinadorDisponible.Nombre} asignado a lona {_lonaCampo.Nombre}",
                "Lonas", "LonaPatrocinador", nuevaAsignacion.Id);

            // LoadData is not awaited, so the success message can appear before the lists refresh.
            LoadData();
            MessageBox.Show("Patrocinador asignado correctamente.", "Éxito", 
                MessageBoxButton.OK, MessageBoxImage.Information);
        }
        catch (Exception ex)
        {
            MessageBox.Show($"Error al asignar patrocinador: {ex.Message}", "Error", 
                MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    private async void QuitarPatrocinador()
    {
        if (SelectedPatrocinadorAsignado == null) return;

        try
        {
            using var context = new ClubDbContext();
            
            // Answering No leaves both the database and the lists untouched; the context is opened
            // before the question but is used only on Yes.
            var result = MessageBox.Show(
                $"¿Está seguro de quitar el patrocinador '{SelectedPatrocinadorAsignado.Patrocinador?.Nombre}' de esta lona?\n\nEsta acción no se puede deshacer.",
                "Confirmar Eliminación", MessageBoxButton.YesNo, MessageBoxImage.Warning);

            if (result == MessageBoxResult.Yes)
            {
                // The selected row was loaded by the context used in LoadData; Remove attaches it
                // to this new context and marks it deleted, so the delete is made by its key.
                context.LonasPatrocinador.Remove(SelectedPatrocinadorAsignado);
                await context.SaveChangesAsync();

                // The removed object still has its Id and sponsor after the save, so it can feed
                // the log message before LoadData replaces the list.
                await HistorialService.LogAsync(
                    $"Patrocinador {SelectedPatrocinadorAsignado.Patrocinador?.Nombre} removido de lona {_lonaCampo.Nombre}",
                    "Lonas", "LonaPatrocinador", SelectedPatrocinadorAsignado.Id);

                LoadData();
                MessageBox.Show("Patrocinador removido correctamente.", "Éxito", 
                    MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }
        catch (Exception ex)
        {
            MessageBox.Show($"Error al quitar patrocinador: {ex.Message}", "Error", 
                MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    /// <summary>
    /// The dialog edits the selected row itself; the reload afterwards replaces it with the stored
    /// row, so a cancelled edit leaves nothing behind.
    /// </summary>
    private async void EditarAsignacion()
    {
        if (SelectedPatrocinadorAsignado == null) return;

        try
        {
            var asignacion = SelectedPatrocinadorAsignado;
            if (new EditarAsignacionWindow(asignacion).ShowDialog() == true)
            {
                using var context = new ClubDbContext();
                // The row is read fresh from the database; if it no longer exists, nothing is
                // saved or logged, but the lists are still reloaded.
                var fila = await context.LonasPatrocinador.FindAsync(asignacion.Id);
                if (fila != null)
                {
                    // SetValues copies the scalar values of the edited object onto the tracked
                    // row, so only the columns that differ are marked modified; navigation
                    // properties are not copied.
                    context.Entry(fila).CurrentValues.SetValues(asignacion);
                    await context.SaveChangesAsync();
                    await HistorialService.LogAsync(
                        $"Asignación de {asignacion.Patrocinador?.Nombre} en lona {_lonaCampo.Nombre} editada",
                        "Lonas", "LonaPatrocinador", asignacion.Id);
                }
            }
            LoadData();
        }
        catch (Exception ex)
        {
            MessageBox.Show($"Error al editar asignación: {ex.Message}", "Error", 
                MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    #endregion

    #region Métodos Privados

    private async void LoadData()
    {
        try
        {
            // Sponsors are limited to active ones of the banner's season and sorted by name;
            // assignments include every row for this banner, active or not, newest first, with the
            // sponsor loaded so that its name can be shown.
            using var context = new ClubDbContext();

            // Cargar patrocinadores activos
            var patrocinadoresDisponibles = await context.Patrocinadores
                .Where(p => p.Activo && p.TemporadaId == _lonaCampo.TemporadaId)
                .OrderBy(p => p.Nombre)
                .ToListAsync();

            // The cache is replaced before the visible list is filled, because ApplySearchFilter
            // at the end rebuilds the visible list from it using the current search text.
            _todosDisponibles = patrocinadoresDisponibles;
            PatrocinadoresDisponibles.Clear();
            foreach (var patrocinador in patrocinadoresDisponibles)
            {
                PatrocinadoresDisponibles.Add(patrocinador);
            }

            // Cargar patrocinadores asignados a esta lona
            var patrocinadoresAsignados = await context.LonasPatrocinador
                .Include(lp => lp.Patrocinador)
                .Where(lp => lp.LonaCampoId == _lonaCampo.Id)
                .OrderByDescending(lp => lp.FechaCreacion)
                .ToListAsync();

            PatrocinadoresAsignados.Clear();
            foreach (var asignacion in patrocinadoresAsignados)
            {
                PatrocinadoresAsignados.Add(asignacion);
            }

            // For example, with SearchText "club", only sponsors whose name contains "club" in any
            // letter case stay visible after the reload.
            ApplySearchFilter();
        }
        catch (Exception ex)
        {
            MessageBox.Show($"Error al cargar datos: {ex.Message}", "Error", 
                MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    private void ApplySearchFilter()
    {
        // Both sides are lowercased with the current culture, which makes the match
        // case-insensitive; an empty search text matches every name.
        var busqueda = SearchText.ToLower();
        PatrocinadoresDisponibles.Clear();
        foreach (var patrocinador in _todosDisponibles.Where(p => p.Nombre.ToLower().Contains(busqueda)))
        {
            PatrocinadoresDisponibles.Add(patrocinador);
        }
    }

    #endregion
}
