/*
 * Edits the beneficiary, notes and state of one pass. The constructor copies the pass's fields
 * into bindable properties. Guardar reloads the row by Id in a fresh context, writes the edited
 * values back, saves and records a history entry. The window that owns the dialog sets
 * CloseAction, which receives true after a successful save and false on cancel.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using ClubManager.Commands;
using ClubManager.Data;
using ClubManager.Models;
using Microsoft.EntityFrameworkCore;

namespace ClubManager.ViewModels;

public class BonoEditViewModel : BaseViewModel
{
    /// <summary>
    /// Read only for the header texts and its Id. Guardar changes a separately loaded entity, so
    /// Titulo, TipoBonoNombre and UsosInfo keep showing the values from when the dialog opened.
    /// </summary>
    private readonly Bono _bono;

    public string Titulo => $"Editar Bono — {_bono.CodigoBarras}";
    public string TipoBonoNombre => _bono.TipoBono?.Nombre ?? "—";
    public string UsosInfo => $"{_bono.UsosConsumidos} / {_bono.UsosTotales}";

    /// <summary>
    /// These strings must match the arms of the switch in Guardar. A choice with no matching arm
    /// leaves the stored state unchanged.
    /// </summary>
    public ObservableCollection<string> Estados { get; } = new()
    {
        "Activo", "Agotado", "Cancelado", "Caducado"
    };

    private string _codigoBarras = "";
    public string CodigoBarras
    {
        get => _codigoBarras;
        set => SetProperty(ref _codigoBarras, value);
    }

    private string _beneficiarioNombre = "";
    public string BeneficiarioNombre
    {
        get => _beneficiarioNombre;
        set => SetProperty(ref _beneficiarioNombre, value);
    }

    private string _beneficiarioTelefono = "";
    public string BeneficiarioTelefono
    {
        get => _beneficiarioTelefono;
        set => SetProperty(ref _beneficiarioTelefono, value);
    }

    private string _observaciones = "";
    public string Observaciones
    {
        get => _observaciones;
        set => SetProperty(ref _observaciones, value);
    }

    private string _estadoSeleccionado = "Activo";
    public string EstadoSeleccionado
    {
        get => _estadoSeleccionado;
        set => SetProperty(ref _estadoSeleccionado, value);
    }

    public ICommand GuardarCommand { get; }
    public ICommand CancelarCommand { get; }

    /// <summary>
    /// Set by the window before showing the dialog; while it is null, saving and cancelling do not
    /// close anything.
    /// </summary>
    public Action<bool>? CloseAction { get; set; }

    public BonoEditViewModel(Bono bono)
    {
        _bono = bono;
        CodigoBarras = bono.CodigoBarras;
        BeneficiarioNombre = bono.BeneficiarioNombre ?? "";
        BeneficiarioTelefono = bono.BeneficiarioTelefono ?? "";
        Observaciones = bono.Observaciones ?? "";
        // The constructor overwrites the "Activo" default with the pass's own state text, so the
        // selection reflects the stored state.
        EstadoSeleccionado = bono.EstadoTexto;

        GuardarCommand = new RelayCommand(Guardar);
        CancelarCommand = new RelayCommand(Cancelar);
    }

    /// <summary>
    /// The row is looked up by primary key in a new context rather than attaching _bono. Only the
    /// four edited fields change, and usage counts keep whatever the database holds. Exceptions are
    /// caught here because an async void method has no caller to receive them.
    /// </summary>
    private async void Guardar()
    {
        try
        {
            using var db = new ClubDbContext();
            var entidad = await db.Bonos.FindAsync(_bono.Id);
            if (entidad == null)
            {
                MessageBox.Show("Bono no encontrado.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Blank or whitespace-only input is stored as null, otherwise trimmed; for example "
            // 612 " becomes "612".
            entidad.BeneficiarioNombre = string.IsNullOrWhiteSpace(BeneficiarioNombre) ? null : BeneficiarioNombre.Trim();
            entidad.BeneficiarioTelefono = string.IsNullOrWhiteSpace(BeneficiarioTelefono) ? null : BeneficiarioTelefono.Trim();
            entidad.Observaciones = string.IsNullOrWhiteSpace(Observaciones) ? null : Observaciones.Trim();
            entidad.Estado = EstadoSeleccionado switch
            {
                "Activo" => EstadoBono.Activo,
                "Agotado" => EstadoBono.Agotado,
                "Cancelado" => EstadoBono.Cancelado,
                "Caducado" => EstadoBono.Caducado,
                _ => entidad.Estado
            };

            await db.SaveChangesAsync();

            // Logging runs only after the save succeeds. If logging throws, the error box appears
            // although the changes are already saved, and the dialog stays open.
            await Services.HistorialService.LogAsync(
                "Bono editado: " + entidad.CodigoBarras,
                "Bonos", "Bono", entidad.Id);

            CloseAction?.Invoke(true);
        }
        catch (Exception ex)
        {
            MessageBox.Show("Error al guardar: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    private void Cancelar() => CloseAction?.Invoke(false);
}
