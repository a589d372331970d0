/*
 * Backs a WPF dialog that creates or edits a field banner (LonaCampo) for one season (Temporada).
 * The constructor works on a copy of the passed banner, or on a new one with defaults, and forces
 * its season to the dialog's season. The view binds to that copy. GuardarCommand runs validation,
 * then either updates the stored row field by field or inserts the copy after a per-season
 * duplicate-name check. It then saves, writes a history entry and closes the window with
 * DialogResult true; any exception shows an error box and leaves the window open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using ClubManager.Commands;
using ClubManager.Data;
using ClubManager.Models;
using Microsoft.EntityFrameworkCore;

namespace ClubManager.ViewModels;

public class EditarLonaViewModel : BaseViewModel
{
    /// <summary>
    /// Set once from whether a banner was passed in; it decides between update and insert in
    /// GuardarAsync and picks the window title and messages.
    /// </summary>
    private readonly bool _isEditing;
    private readonly Window _window;
    private readonly Temporada _temporada;
    /// <summary>
    /// Working copy bound to the form; the caller's object is never modified, so cancelling leaves
    /// it untouched.
    /// </summary>
    private LonaCampo _lonaCampo;
    private string _windowTitle;

    /// <summary>
    /// _temporada is assigned before the copy is built because both CloneLona and CrearNuevaLona
    /// read _temporada.Id.
    /// </summary>
    public EditarLonaViewModel(Window window, Temporada temporada, LonaCampo? lonaCampo = null)
    {
        _window = window;
        _temporada = temporada;
        _isEditing = lonaCampo != null;
        _lonaCampo = lonaCampo != null ? CloneLona(lonaCampo) : CrearNuevaLona();

        // ✅ ASEGURAR que el TemporadaId esté configurado correctamente
        _lonaCampo.TemporadaId = _temporada.Id;
        _lonaCampo.Temporada = null; // Limpiar para evitar tracking conflicts

        _windowTitle = _isEditing ? $"Editar Lona - {_lonaCampo.Nombre}" : "Nueva Lona de Campo";

        InitializeCommands();
        LoadEnums();
    }

    public LonaCampo LonaCampo
    {
        get => _lonaCampo;
        set => SetProperty(ref _lonaCampo, value);
    }

    public string WindowTitle
    {
        get => _windowTitle;
        set => SetProperty(ref _windowTitle, value);
    }

    /// <summary>
    /// Filled by LoadEnums with every value of each enum, in declaration order, for binding.
    /// </summary>
    public List<UbicacionLona> UbicacionesLona { get; private set; } = new();
    public List<EstadoLona> EstadosLona { get; private set; } = new();

    public System.Windows.Input.ICommand GuardarCommand { get; private set; } = null!;
    public System.Windows.Input.ICommand CancelarCommand { get; private set; } = null!;
    public System.Windows.Input.ICommand SeleccionarFotoCommand { get; private set; } = null!;

    private void InitializeCommands()
    {
        // The async lambda is fire-and-forget from the command's point of view; GuardarAsync
        // catches its own exceptions and reports them in a message box.
        GuardarCommand = new RelayCommand(async () => await GuardarAsync(), CanGuardar);
        CancelarCommand = new RelayCommand(Cancelar);
        SeleccionarFotoCommand = new RelayCommand(SeleccionarFoto);
    }

    /// <summary>
    /// Only a non-blank name enables saving; ValidarDatos checks the remaining fields when the
    /// command runs.
    /// </summary>
    private bool CanGuardar() => !string.IsNullOrWhiteSpace(LonaCampo.Nombre);

    private async Task GuardarAsync()
    {
        try
        {
            // A fresh context per save, disposed at the end of the method, so nothing stays
            // tracked between attempts.
            using var context = new ClubDbContext();

            // Validaciones
            if (!ValidarDatos())
                return;

            if (_isEditing)
            {
                // The entity is reloaded in this context and changed in place, so SaveChangesAsync
                // issues an UPDATE only for properties that actually differ.
                var existingLona = await context.LonasCampo
                    .FirstOrDefaultAsync(l => l.Id == LonaCampo.Id);

                if (existingLona != null)
                {
                    // Copiar propiedades de forma segura
                    CopiarPropiedadesLona(existingLona, LonaCampo);

                    // 🔧 ASEGURAR que la lona pertenece a la temporada CORRECTA
                    existingLona.TemporadaId = _temporada.Id; // SIEMPRE asegurar la temporada correcta
                    existingLona.Temporada = null; // Limpiar navegación para evitar conflictos

                    // Si está marcada como pagada pero no tiene fecha de pago, establecerla
                    if (LonaCampo.EstaPagado && !existingLona.FechaPago.HasValue)
                    {
                        // Payment date rules on edit: paid with no stored date gets the current
                        // UTC time; paid with a stored date keeps it; unpaid clears it. E.g.
                        // ticking paid on a banner last saved unpaid stamps now, while re-saving
                        // an already paid one keeps its original date.
                        existingLona.FechaPago = DateTime.UtcNow;
                    }
                    else if (!LonaCampo.EstaPagado)
                    {
                        existingLona.FechaPago = null;
                    }
                }
                else
                {
                    // Reached when the row was removed after the dialog opened; the window stays
                    // open and nothing is saved.
                    System.Windows.MessageBox.Show("No se encontró la lona para editar.", "Error",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
            }
            else
            {
                // Creación de nueva lona - VALIDAR NOMBRE DUPLICADO ANTES
                if (await ExisteNombreDuplicado(context))
                {
                    // The duplicate check runs only on creation. The window stays open so the user
                    // can rename.
                    System.Windows.MessageBox.Show($"Ya existe una lona con el nombre '{LonaCampo.Nombre}' en esta temporada.\n\n" +
                        "Por favor, elija un nombre diferente.", "Nombre Duplicado",
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // Creation time is reset at save, replacing the value set when the dialog opened.
                LonaCampo.FechaCreacion = DateTime.UtcNow;
                LonaCampo.TemporadaId = _temporada.Id; // Asegurar temporada correcta
                LonaCampo.Temporada = null; // Evitar problemas de tracking

                // Si está marcada como pagada, establecer fecha de pago
                if (LonaCampo.EstaPagado)
                {
                    // A new banner's payment date is either now or null, never a value carried
                    // over from the form.
                    LonaCampo.FechaPago = DateTime.UtcNow;
                }
                else
                {
                    LonaCampo.FechaPago = null;
                }

                // Add inserts the working copy itself; Temporada was nulled so only the banner,
                // with its TemporadaId foreign key, is tracked as new.
                context.LonasCampo.Add(LonaCampo);
            }

            await context.SaveChangesAsync();

            // Runs after SaveChangesAsync, so for a new banner the Id passed here is the one the
            // store assigned if the key is store-generated.
            await ClubManager.Services.HistorialService.LogAsync(_isEditing ? $"Editada lona: {LonaCampo.Nombre}" : $"Creada lona: {LonaCampo.Nombre}", "Lonas", "LonaCampo", LonaCampo.Id, null, "ok");

            System.Windows.MessageBox.Show(
                _isEditing ? "Lona actualizada correctamente." : "Lona creada correctamente.",
                "Éxito", MessageBoxButton.OK, MessageBoxImage.Information);
            // Setting DialogResult lets the opener see true and reload; both paths close the
            // window explicitly.
            _window.DialogResult = true;
            _window.Close();
        }
        catch (Exception ex)
        {
            // Covers database, logging and any other failure; the dialog stays open with the
            // user's input intact.
            System.Windows.MessageBox.Show($"Error al guardar lona: {ex.Message}", "Error",
                MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    private void Cancelar()
    {
        _window.DialogResult = false;
        _window.Close();
    }

    private void SeleccionarFoto()
    {
        var dialog = new Microsoft.Win32.OpenFileDialog
        {
            Title = "Seleccionar Foto de la Lona",
            Filter = "Imágenes|*.jpg;*.jpeg;*.png;*.bmp;*.gif|Todos los archivos|*.*",
            Multiselect = false
        };

        if (dialog.ShowDialog() == true)
        {
            // The path is set on the model object, so a change is raised for the whole LonaCampo
            // property to make bindings through it re-read the value.
            LonaCampo.RutaFoto = dialog.FileName;
            OnPropertyChanged(nameof(LonaCampo));
        }
    }

    private void LoadEnums()
    {
        UbicacionesLona = Enum.GetValues<UbicacionLona>().ToList();
        EstadosLona = Enum.GetValues<EstadoLona>().ToList();
    }

    /// <summary>
    /// Collects every error before showing them together in one message box. E.g. Ancho 0 and Alto
    /// -2 give two bullet lines. Returns false after showing them, and GuardarAsync then returns
    /// without saving.
    /// </summary>
    private bool ValidarDatos()
    {
        var errores = new List<string>();

        if (string.IsNullOrWhiteSpace(LonaCampo.Nombre))
            errores.Add("• El nombre de la lona es obligatorio");

        if (LonaCampo.Ancho <= 0)
            errores.Add("• El ancho debe ser mayor a 0");

        if (LonaCampo.Alto <= 0)
            errores.Add("• El alto debe ser mayor a 0");

        if (LonaCampo.PrecioPorMes < 0)
            errores.Add("• El precio por mes no puede ser negativo");

        // Email is optional; it is only checked when non-blank.
        if (!string.IsNullOrWhiteSpace(LonaCampo.Email) && !IsValidEmail(LonaCampo.Email))
            errores.Add("• El formato del email no es válido");

        // Validaciones de negocio adicionales
        if (LonaCampo.Estado == EstadoLona.Ocupada && string.IsNullOrWhiteSpace(LonaCampo.PersonaContacto))
            errores.Add("• Si la lona está ocupada, debe especificar un responsable");

        if (errores.Any())
        {
            System.Windows.MessageBox.Show("Por favor, corrija los siguientes errores:\n\n" + string.Join("\n", errores),
                "Errores de Validación", MessageBoxButton.OK, MessageBoxImage.Warning);
            return false;
        }

        return true;
    }

    private async Task<bool> ExisteNombreDuplicado(ClubDbContext context)
    {
        // Case-insensitive name match limited to this season. ToLower is translated into the SQL
        // query. No Id exclusion is needed because this check only runs on creation.
        return await context.LonasCampo
            .AnyAsync(l => l.Nombre.ToLower() == LonaCampo.Nombre.ToLower() &&
                          l.TemporadaId == _temporada.Id);
    }

    /// <summary>
    /// MailAddress throws on unparseable input. Comparing Address with the input also rejects
    /// display-name forms such as a name followed by an angle-bracketed address, since Address then
    /// holds only the bracketed part.
    /// </summary>
    private bool IsValidEmail(string email)
    {
        try
        {
            var addr = new System.Net.Mail.MailAddress(email);
            return addr.Address == email;
        }
        catch
        {
            return false;
        }
    }

    private LonaCampo CrearNuevaLona()
    {
        // Defaults for a new banner: available, active, unpaid, side location, 10.0 by 3.0, 200.00
        // per month.
        return new LonaCampo
        {
            FechaCreacion = DateTime.UtcNow,
            Activo = true,
            EstaPagado = false,
            Estado = EstadoLona.Disponible,
            Ubicacion = UbicacionLona.Lateral,
            Ancho = 10.0,
            Alto = 3.0,
            PrecioPorMes = 200.00m,
            TemporadaId = _temporada.Id, // ✅ ASEGURAR temporada correcta
            Temporada = null // ✅ Evitar problemas de tracking
        };
    }

    private LonaCampo CloneLona(LonaCampo original)
    {
        // Copies every field, Id included, so the update can find the row. The copy is then moved
        // to the dialog's season, whatever season the original had.
        return new LonaCampo
        {
            Id = original.Id,
            Nombre = original.Nombre,
            Descripcion = original.Descripcion,
            Direccion = original.Direccion,
            Email = original.Email,
            Telefono = original.Telefono,
            PersonaContacto = original.PersonaContacto,
            RutaFoto = original.RutaFoto,
            Ubicacion = original.Ubicacion,
            Ancho = original.Ancho,
            Alto = original.Alto,
            PrecioPorMes = original.PrecioPorMes,
            EstaPagado = original.EstaPagado,
            FechaPago = original.FechaPago,
            Estado = original.Estado,
            Activo = original.Activo,
            FechaCreacion = original.FechaCreacion,
            FechaUltimaInspeccion = original.FechaUltimaInspeccion,
            Observaciones = original.Observaciones,
            TemporadaId = _temporada.Id, // ✅ ASEGURAR temporada correcta
            Temporada = null // ✅ Evitar problemas de tracking
        };
    }

    /// <summary>
    /// Copies the editable fields onto the tracked entity. Id, FechaCreacion and FechaPago are not
    /// copied, so creation time stays as stored and the payment date is decided by the rules in
    /// GuardarAsync.
    /// </summary>
    private void CopiarPropiedadesLona(LonaCampo destino, LonaCampo origen)
    {
        destino.Nombre = origen.Nombre;
        destino.Descripcion = origen.Descripcion;
        destino.Direccion = origen.Direccion;
        destino.Email = origen.Email;
        destino.Telefono = origen.Telefono;
        destino.PersonaContacto = origen.PersonaContacto;
        destino.RutaFoto = origen.RutaFoto;
        destino.Ubicacion = origen.Ubicacion;
        destino.Ancho = origen.Ancho;
        destino.Alto = origen.Alto;
        destino.PrecioPorMes = origen.PrecioPorMes;
        destino.EstaPagado = origen.EstaPagado;
        destino.Estado = origen.Estado;
        destino.Activo = origen.Activo;
        destino.FechaUltimaInspeccion = origen.FechaUltimaInspeccion;
        destino.Observaciones = origen.Observaciones;

        // ✅ IMPORTANTE: NO copiar FechaPago aquí, se maneja por separado
        destino.TemporadaId = _temporada.Id; // ✅ ASEGURAR siempre la temporada correcta
        destino.Temporada = null; // ✅ Evitar navegación para prevenir conflicts
    }
}
