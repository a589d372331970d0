/*
 * Backs a WPF dialog that creates or edits a sponsor (Patrocinador) within a season. The
 * constructor builds a working copy, either through PatrocinadorExtensions.Clone or as a new
 * object with defaults, and the view binds to it. GuardarCommand validates, checks for a
 * same-named sponsor in the same season, then either updates the stored row property by property
 * or inserts the copy. After saving it writes a history record through its own context and closes
 * the window with DialogResult true. File pickers set photo and logo paths on the copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.Win32;
using ClubManager.Commands;
using ClubManager.Data;
using ClubManager.Models;
using Microsoft.EntityFrameworkCore;
using ClubManager.Services;

namespace ClubManager.ViewModels;

public class EditarPatrocinadorViewModel : BaseViewModel
{
    /// <summary>
    /// Fixed at construction; it selects update versus insert in GuardarAsync and the title and
    /// success texts.
    /// </summary>
    private readonly bool _isEditing;
    private readonly Window _window;
    private readonly Temporada _temporada;
    private Patrocinador _patrocinador;
    private string _windowTitle;

    /// <summary>
    /// _temporada is assigned before the new-sponsor initializer, which reads _temporada.Id.
    /// </summary>
    public EditarPatrocinadorViewModel(Window window, Temporada temporada, Patrocinador? patrocinador = null)
    {
        _window = window;
        _isEditing = patrocinador != null;
        _temporada = temporada;
        // A new sponsor starts active, unpaid, of local type, starting and created now, in the
        // dialog's season.
        _patrocinador = patrocinador != null ? PatrocinadorExtensions.Clone(patrocinador) : new Patrocinador
        {
            FechaInicio = DateTime.UtcNow,
            FechaCreacion = DateTime.UtcNow,
            Activo = true,
            EstaPagado = false,
            TipoPatrocinador = TipoPatrocinador.Local,
            TemporadaId = _temporada.Id
        };

        _windowTitle = _isEditing ? $"Editar Patrocinador - {_patrocinador.Nombre}" : "Nuevo Patrocinador";

        InitializeCommands();
        LoadTiposPatrocinador();
    }

    public Patrocinador Patrocinador
    {
        get => _patrocinador;
        set => SetProperty(ref _patrocinador, value);
    }

    public string WindowTitle
    {
        get => _windowTitle;
        set => SetProperty(ref _windowTitle, value);
    }

    public List<TipoPatrocinador> TiposPatrocinador { get; private set; } = new();

    public System.Windows.Input.ICommand GuardarCommand { get; private set; } = null!;
    public System.Windows.Input.ICommand CancelarCommand { get; private set; } = null!;
    public System.Windows.Input.ICommand SeleccionarFotoCommand { get; private set; } = null!;
    public System.Windows.Input.ICommand SeleccionarLogoCommand { get; private set; } = null!;

    private void InitializeCommands()
    {
        // GuardarAsync handles its own exceptions, so the async lambda does not surface failures
        // to the command.
        GuardarCommand = new RelayCommand(async () => await GuardarAsync(), CanGuardar);
        CancelarCommand = new RelayCommand(Cancelar);
        SeleccionarFotoCommand = new RelayCommand(SeleccionarFoto);
        SeleccionarLogoCommand = new RelayCommand(SeleccionarLogo);
    }

    /// <summary>
    /// A blank name disables saving; ValidarDatos repeats this check together with the other rules.
    /// </summary>
    private bool CanGuardar() => !string.IsNullOrWhiteSpace(Patrocinador.Nombre);

    private async Task GuardarAsync()
    {
        try
        {
            // Used only for the update or insert; the duplicate check and the history log each
            // open their own context.
            using var context = new ClubDbContext();

            // Validaciones
            if (!ValidarDatos())
                return;

            // Verificar duplicados
            if (await ExisteNombreDuplicado())
            {
                // The duplicate check runs on both create and edit. Names are compared within the
                // sponsor's season. The sponsor's own Id is excluded, so an edit that keeps its
                // name passes.
                System.Windows.MessageBox.Show($"Ya existe un patrocinador con el nombre '{Patrocinador.Nombre}'.\n\n" +
                    "Por favor, elija un nombre diferente.", "Nombre Duplicado",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if (_isEditing)
            {
                // FindAsync looks up by primary key; in this new context nothing is tracked yet,
                // so it queries the database.
                var existingPatrocinador = await context.Patrocinadores.FindAsync(Patrocinador.Id);
                if (existingPatrocinador != null)
                {
                    // Actualizar propiedades
                    existingPatrocinador.Nombre = Patrocinador.Nombre;
                    existingPatrocinador.Descripcion = Patrocinador.Descripcion;
                    existingPatrocinador.Direccion = Patrocinador.Direccion;
                    existingPatrocinador.Email = Patrocinador.Email;
                    existingPatrocinador.Telefono = Patrocinador.Telefono;
                    existingPatrocinador.PersonaContacto = Patrocinador.PersonaContacto;
                    existingPatrocinador.RutaFoto = Patrocinador.RutaFoto;
                    existingPatrocinador.RutaLogo = Patrocinador.RutaLogo;
                    existingPatrocinador.SitioWeb = Patrocinador.SitioWeb;
                    existingPatrocinador.TipoPatrocinador = Patrocinador.TipoPatrocinador;
                    existingPatrocinador.MontoPatrocinio = Patrocinador.MontoPatrocinio;
                    existingPatrocinador.EstaPagado = Patrocinador.EstaPagado;
                    existingPatrocinador.FechaInicio = Patrocinador.FechaInicio;
                    existingPatrocinador.FechaFin = Patrocinador.FechaFin;
                    existingPatrocinador.Activo = Patrocinador.Activo;
                    // The season comes from the edited copy's TemporadaId, not from _temporada.
                    existingPatrocinador.TemporadaId = Patrocinador.TemporadaId;
                    existingPatrocinador.Observaciones = Patrocinador.Observaciones;

                    // Actualizar fecha de pago si corresponde
                    if (Patrocinador.EstaPagado && !existingPatrocinador.FechaPago.HasValue)
                    {
                        // Paid with no stored date gets now, paid keeps an existing date, unpaid
                        // clears it. E.g. unticking paid and saving removes the date, and ticking
                        // it again later stamps a new one.
                        existingPatrocinador.FechaPago = DateTime.UtcNow;
                    }
                    else if (!Patrocinador.EstaPagado)
                    {
                        existingPatrocinador.FechaPago = null;
                    }
                }
            }
            else
            {
                // Creation time is reset at save to the moment of insertion.
                Patrocinador.FechaCreacion = DateTime.UtcNow;

                // Si está marcado como pagado, establecer fecha de pago
                if (Patrocinador.EstaPagado)
                {
                    // If not paid, FechaPago keeps whatever the new object already holds.
                    Patrocinador.FechaPago = DateTime.UtcNow;
                }

                context.Patrocinadores.Add(Patrocinador);
            }

            // Commits either the tracked changes to the reloaded row or the insert.
            await context.SaveChangesAsync();

            // Log de la acción
            await LogAction(_isEditing ? $"Patrocinador actualizado: {Patrocinador.Nombre}" : $"Patrocinador creado: {Patrocinador.Nombre}");

            System.Windows.MessageBox.Show(
                _isEditing ? "Patrocinador actualizado correctamente." : "Patrocinador creado correctamente.",
                "Éxito", MessageBoxButton.OK, MessageBoxImage.Information);
            // The window closes only on success; validation, duplicate and error paths return with
            // it still open.
            _window.DialogResult = true;
            _window.Close();
        }
        catch (Exception ex)
        {
            System.Windows.MessageBox.Show($"Error al guardar patrocinador: {ex.Message}", "Error",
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
        var dialog = new OpenFileDialog
        {
            Title = "Seleccionar Foto del Patrocinador",
            Filter = "Imágenes|*.jpg;*.jpeg;*.png;*.bmp;*.gif|Todos los archivos|*.*",
            Multiselect = false
        };

        if (dialog.ShowDialog() == true)
        {
            // Changes the model directly, then raises a change for the whole Patrocinador property
            // so bindings through it refresh.
            Patrocinador.RutaFoto = dialog.FileName;
            OnPropertyChanged(nameof(Patrocinador));
        }
    }

    private void SeleccionarLogo()
    {
        var dialog = new OpenFileDialog
        {
            Title = "Seleccionar Logo del Patrocinador",
            Filter = "Imágenes|*.jpg;*.jpeg;*.png;*.bmp;*.gif|Todos los archivos|*.*",
            Multiselect = false
        };

        if (dialog.ShowDialog() == true)
        {
            Patrocinador.RutaLogo = dialog.FileName;
            OnPropertyChanged(nameof(Patrocinador));
        }
    }

    private void LoadTiposPatrocinador()
    {
        // Every TipoPatrocinador value, in declaration order, for binding.
        TiposPatrocinador = Enum.GetValues<TipoPatrocinador>().ToList();
    }

    /// <summary>
    /// Gathers all errors, shows them in one warning box and returns false if there are any. Blank
    /// email and website are allowed.
    /// </summary>
    private bool ValidarDatos()
    {
        var errores = new List<string>();

        if (string.IsNullOrWhiteSpace(Patrocinador.Nombre))
            errores.Add("• El nombre del patrocinador es obligatorio");

        if (Patrocinador.MontoPatrocinio < 0)
            errores.Add("• El monto del patrocinio no puede ser negativo");

        // Only checked when an end date exists; an end equal to the start passes.
        if (Patrocinador.FechaFin.HasValue && Patrocinador.FechaFin.Value < Patrocinador.FechaInicio)
            errores.Add("• La fecha de fin no puede ser anterior a la fecha de inicio");

        if (!string.IsNullOrWhiteSpace(Patrocinador.Email) && !IsValidEmail(Patrocinador.Email))
            errores.Add("• El formato del email no es válido");

        if (!string.IsNullOrWhiteSpace(Patrocinador.SitioWeb) && !IsValidUrl(Patrocinador.SitioWeb))
            errores.Add("• El formato del sitio web no es válido");

        if (errores.Any())
        {
            System.Windows.MessageBox.Show("Por favor, corrija los siguientes errores:\n\n" + string.Join("\n", errores),
                "Errores de Validación", MessageBoxButton.OK, MessageBoxImage.Warning);
            return false;
        }

        return true;
    }

    private async Task<bool> ExisteNombreDuplicado()
    {
        using var context = new ClubDbContext();
        // Case-insensitive match within the copy's season. Excluding its own Id lets a new
        // sponsor, whose Id is still the default, be compared against every row.
        return await context.Patrocinadores
            .AnyAsync(p => p.Nombre.ToLower() == Patrocinador.Nombre.ToLower() && p.Id != Patrocinador.Id &&
                           p.TemporadaId == Patrocinador.TemporadaId);
    }

    private bool IsValidEmail(string email)
    {
        try
        {
            var addr = new System.Net.Mail.MailAddress(email);
            // MailAddress throws on bad input. Requiring Address to equal the input also rejects
            // forms with a display name.
            return addr.Address == email;
        }
        catch
        {
            return false;
        }
    }

    private bool IsValidUrl(string url)
    {
        if (!url.StartsWith("http://") && !url.StartsWith("https://"))
        {
            url = "https://" + url;
        }

        // Only http and https schemes are accepted after parsing.
        return Uri.TryCreate(url, UriKind.Absolute, out var uriResult)
               && (uriResult.Scheme == Uri.UriSchemeHttp || uriResult.Scheme == Uri.UriSchemeHttps);
    }

    private async Task LogAction(string action)
    {
        try
        {
            using var context = new ClubDbContext();
            // With no signed-in user the entry is attributed to user Id 1.
            var log = new HistorialAccion
            {
                UsuarioId = UserSession.Instance.CurrentUser?.Id ?? 1,
                Accion = action,
                TipoAccion = "Patrocinadores",
                FechaHora = DateTime.UtcNow
            };
            // Stored through a separate context after the main save has committed; any failure
            // here is swallowed, so the success message still appears.
            context.HistorialAcciones.Add(log);
            await context.SaveChangesAsync();
        }
        catch
        {
            // Log silently fails to not interrupt main operation
        }
    }
}
