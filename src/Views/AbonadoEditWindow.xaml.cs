/*
 * Loads the season's types, peñas and managers into the combos once the window is shown. On
 * Guardar it fills the fields the user does not enter and inserts the member. It then moves the
 * campaigns chosen on the web to the new member and logs the creation. A failure in either step
 * shows its message in ErrorText and leaves the window open.
 */
using System.Windows;
using ClubManager.Data;
using ClubManager.Models;
using ClubManager.Services;
using ClubManager.ViewModels;
using Microsoft.EntityFrameworkCore;

namespace ClubManager.Views
{
    /// <summary>
    /// Edits a new member of the season (a web request to be approved with changes) and saves it:
    /// next member number, a unique barcode for the season's year, the price of its type, and the
    /// campaigns chosen on the web (CampanasSeleccionJson). DialogResult is true once saved.
    /// </summary>
    public partial class AbonadoEditWindow : Window
    {
        private readonly Abonado _abonado;
        private readonly Temporada _temporada;
        /// <summary>
        /// May be null. It is passed unchanged to TransferirCampanas.
        /// </summary>
        private readonly string? _campanasJson;

        public AbonadoEditWindow(Abonado abonado, Temporada temporada, string? campanasJson)
        {
            InitializeComponent();
            _abonado = abonado;
            _temporada = temporada;
            _campanasJson = campanasJson;
            // Bound to the entity itself, so the user's edits go straight into the caller's
            // Abonado and stay there even when saving fails.
            DataContext = _abonado;
            // If loading fails, the combos stay empty and the error is shown.
            Loaded += async (_, _) => await CargarListasAsync();
        }

        private async Task CargarListasAsync()
        {
            try
            {
                using var ctx = new ClubDbContext();
                TipoAbonoCombo.ItemsSource = await ctx.TiposAbono.Where(t => t.TemporadaId == _temporada.Id).OrderBy(t => t.Nombre).ToListAsync();
                PeñaCombo.ItemsSource = await ctx.Peñas.Where(p => p.TemporadaId == _temporada.Id).OrderBy(p => p.Nombre).ToListAsync();
                GestorCombo.ItemsSource = await ctx.Gestores.Where(g => g.TemporadaId == _temporada.Id).OrderBy(g => g.Nombre).ToListAsync();
            }
            catch (Exception ex)
            {
                ErrorText.Text = $"Error al cargar las listas: {ex.Message}";
            }
        }

        private async void Guardar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using var ctx = new ClubDbContext();
                // Max over a season with no members gives null, so the first member gets 1. With a
                // highest number of 41, the new member gets 42.
                _abonado.NumeroSocio = (await ctx.Abonados.Where(a => a.TemporadaId == _temporada.Id)
                    .MaxAsync(a => a.NumeroSocio) ?? 0) + 1;
                _abonado.CodigoBarras = await new UniqueBarcodeProvider().GenerateUniqueWithYearAsync(ctx, _temporada.FechaInicio.Year);
                // This only relabels the value as UTC. The date and time it holds are not
                // converted.
                _abonado.FechaNacimiento = DateTime.SpecifyKind(_abonado.FechaNacimiento, DateTimeKind.Utc);
                _abonado.TemporadaId = _temporada.Id;
                _abonado.Estado = EstadoAbonado.Activo;
                _abonado.FechaCreacion = DateTime.UtcNow;
                // The price is copied only when a type is chosen. A type id that is not found
                // leaves ImportePagado null.
                if (_abonado.TipoAbonoId.HasValue)
                    _abonado.ImportePagado = (await ctx.TiposAbono.FindAsync(_abonado.TipoAbonoId.Value))?.Precio;

                ctx.Abonados.Add(_abonado);
                // This first save gives _abonado its Id, which the campaign transfer needs, so the
                // save has to happen twice.
                await ctx.SaveChangesAsync();

                PeticionesWebViewModel.TransferirCampanas(ctx, _campanasJson, _abonado.Id);
                await ctx.SaveChangesAsync();

                // Logged only after both saves have succeeded.
                await HistorialService.LogAsync($"Abonado creado: {_abonado.NombreCompleto} (Nº {_abonado.NumeroSocio})",
                    HistorialService.Tipos.Abonados, "Abonado", _abonado.Id);
                DialogResult = true;
            }
            catch (Exception ex)
            {
                ErrorText.Text = $"Error al guardar: {ex.Message}";
            }
        }
    }
}
