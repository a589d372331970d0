/*
 * Shows one pass's summary and its redemptions, newest first. The constructor starts
 * CargarHistorialAsync without awaiting it. Canjes stays empty until the query finishes, and is
 * then replaced as a whole on the UI thread. CerrarCommand only invokes CloseAction, which the
 * owning window sets.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using ClubManager.Commands;
using ClubManager.Data;
using ClubManager.Models;
using Microsoft.EntityFrameworkCore;

namespace ClubManager.ViewModels;

public class BonoHistorialViewModel : BaseViewModel
{
    private readonly Bono _bono;

    public string Titulo => $"Historial — {_bono.CodigoBarras}";
    public string TipoBonoNombre => _bono.TipoBono?.Nombre ?? "—";
    public string UsosInfo => $"{_bono.UsosConsumidos} / {_bono.UsosTotales} usos consumidos";
    public string EstadoTexto => _bono.EstadoTexto;
    public string BeneficiarioTexto => _bono.BeneficiarioTexto;

    /// <summary>
    /// The collection is swapped for a new instance rather than filled in place, so the setter's
    /// change notification is what refreshes the bound list.
    /// </summary>
    private ObservableCollection<CanjeoBono> _canjes = new();
    public ObservableCollection<CanjeoBono> Canjes
    {
        get => _canjes;
        set => SetProperty(ref _canjes, value);
    }

    public ICommand CerrarCommand { get; }
    public Action? CloseAction { get; set; }

    public BonoHistorialViewModel(Bono bono)
    {
        _bono = bono;
        CerrarCommand = new RelayCommand(Cerrar);
        // The task is discarded; failures are reported inside CargarHistorialAsync with a message
        // box.
        _ = CargarHistorialAsync();
    }

    private async Task CargarHistorialAsync()
    {
        try
        {
            using var db = new ClubDbContext();
            var canjes = await db.CanjesBono
                .Where(c => c.BonoId == _bono.Id)
                .OrderByDescending(c => c.FechaCanje)
                .ToListAsync();

            // The assignment is marshalled to the UI thread, because the code after the await may
            // resume on another thread.
            Application.Current.Dispatcher.Invoke(() =>
            {
                Canjes = new ObservableCollection<CanjeoBono>(canjes);
            });
        }
        catch (Exception ex)
        {
            MessageBox.Show("Error al cargar historial: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    private void Cerrar() => CloseAction?.Invoke();
}
