/*
 * Edits one season held in a dialog. The constructor copies the season's values into private
 * fields, so the form changes those copies and leaves the passed object untouched. Save checks the
 * name and the date order, then opens a fresh ClubDbContext. There it reloads the row by Id,
 * writes the trimmed values, saves, logs to history and raises CloseRequested(true). Cancel only
 * raises CloseRequested(false).
 */
using System;
using System.Linq;
using System.Windows.Input;
using Microsoft.EntityFrameworkCore;
using ClubManager.Commands;
using ClubManager.Data;
using ClubManager.Models;

namespace ClubManager.ViewModels
{
    public class EditarTemporadaViewModel : BaseViewModel
    {
        // Variables privadas limpias
        private Temporada _temporada;
        /// <summary>
        /// Working copy bound to the form. Nothing reaches the database until Save writes these
        /// values onto a freshly loaded row.
        /// </summary>
        private string _nombre;
        private DateTime _fechaInicio;
        private DateTime _fechaFin;
        private string _descripcion;
        private bool _esActiva;

        // Propiedades públicas que el View va a poder encontrar
        public string Nombre { get => _nombre; set => SetProperty(ref _nombre, value); }
        public DateTime FechaInicio { get => _fechaInicio; set => SetProperty(ref _fechaInicio, value); }
        public DateTime FechaFin { get => _fechaFin; set => SetProperty(ref _fechaFin, value); }
        public string Descripcion { get => _descripcion; set => SetProperty(ref _descripcion, value); }
        public bool EsActiva { get => _esActiva; set => SetProperty(ref _esActiva, value); }

        public ICommand SaveCommand { get; }
        public ICommand CancelCommand { get; }

        /// <summary>
        /// Raised with true after a successful save and with false on cancel. Failed validation, a
        /// missing row or an exception raise nothing, so the dialog stays open.
        /// </summary>
        public event Action<bool> CloseRequested;

        public EditarTemporadaViewModel(Temporada temporada)
        {
            // Kept only for its Id, which Save uses to find the row and to exclude it from
            // deactivation.
            _temporada = temporada;

            // Inicializar las variables privadas en lugar de las propias propiedades
            _nombre = temporada.Nombre;
            _fechaInicio = temporada.FechaInicio;
            _fechaFin = temporada.FechaFin;
            // A null description shows as blank. On save, blank or whitespace-only text is stored
            // back as null.
            _descripcion = temporada.Descripcion ?? "";
            _esActiva = temporada.EsActiva;

            SaveCommand = new RelayCommand(Save);
            CancelCommand = new RelayCommand(Cancel);
        }

        private async void Save()
        {
            if (string.IsNullOrWhiteSpace(Nombre))
            {
                System.Windows.MessageBox.Show("El nombre de la temporada es obligatorio.", "Validación", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return;
            }

            // Equal dates are rejected too: a start and an end on the same day fail this check.
            if (FechaFin <= FechaInicio)
            {
                System.Windows.MessageBox.Show("La fecha de fin debe ser posterior a la fecha de inicio.", "Validación", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return;
            }

            try
            {
                using (var context = new ClubDbContext())
                {
                    // Keeps a single active season. When this one is marked active, every other
                    // active season is set inactive, and that change goes out in the same
                    // SaveChangesAsync call as the edit.
                    if (EsActiva)
                    {
                        // Excluding this season's Id keeps it from being switched off here.
                        var otras = await context.Temporadas.Where(t => t.EsActiva && t.Id != _temporada.Id).ToListAsync();
                        foreach (var t in otras) t.EsActiva = false;
                    }

                    // If the row was deleted meanwhile, FindAsync returns null. The method then
                    // returns before SaveChangesAsync, so any deactivations tracked above are
                    // discarded.
                    var temporadaDb = await context.Temporadas.FindAsync(_temporada.Id);
                    if (temporadaDb != null)
                    {
                        temporadaDb.Nombre = Nombre.Trim();
                        // SpecifyKind only relabels the value as UTC without shifting its clock
                        // time, so a picked midnight stays midnight.
                        temporadaDb.FechaInicio = DateTime.SpecifyKind(FechaInicio, DateTimeKind.Utc);
                        temporadaDb.FechaFin = DateTime.SpecifyKind(FechaFin, DateTimeKind.Utc);
                        temporadaDb.Descripcion = string.IsNullOrWhiteSpace(Descripcion) ? null : Descripcion.Trim();
                        temporadaDb.EsActiva = EsActiva;

                        await context.SaveChangesAsync();
                        await ClubManager.Services.HistorialService.LogAsync($"Editada temporada: {temporadaDb.Nombre}", "Temporadas", "Temporada", temporadaDb.Id, null, "ok");
                    }
                    else
                    {
                        System.Windows.MessageBox.Show("No se encontró la temporada en la base de datos.", "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                        return;
                    }

                    CloseRequested?.Invoke(true);
                }
            }
            catch (Exception ex)
            {
                // EF wraps database errors in an outer exception, so the inner message is shown
                // when there is one.
                System.Windows.MessageBox.Show("Error al guardar la temporada:\n" + (ex.InnerException?.Message ?? ex.Message), "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        private void Cancel()
        {
            CloseRequested?.Invoke(false);
        }
    }
}
