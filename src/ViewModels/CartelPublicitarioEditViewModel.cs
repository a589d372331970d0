using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using ClubManager.Commands;
using ClubManager.Data;
using ClubManager.Models;
using ClubManager.Services;

namespace ClubManager.ViewModels
{
    /// <summary>
    /// Creates or edits one advertising-poster collaborator of a season. It works on a copy, so a
    /// cancelled dialog leaves the caller's row as it was; RequestClose(true) tells the window that
    /// the row was saved.
    /// </summary>
    public class CartelPublicitarioEditViewModel : BaseViewModel
    {
        private readonly Temporada _temporada;
        private readonly bool _esNuevo;

        public event Action<bool>? RequestClose;

        /// <summary>
        /// A row with no Id yet (the list passes a blank one) is a new collaborator, as is null.
        /// </summary>
        public CartelPublicitarioEditViewModel(Temporada temporada, CartelPublicitario? colaborador = null)
        {
            _temporada = temporada;
            _esNuevo = colaborador == null || colaborador.Id == 0;
            Colaborador = new CartelPublicitario { TemporadaId = temporada.Id };
            if (colaborador != null)
            {
                CopiarDatos(colaborador, Colaborador);
                Colaborador.Id = colaborador.Id;
                Colaborador.EstaPagado = colaborador.EstaPagado;
            }
            WindowTitle = _esNuevo ? "Nuevo Colaborador" : $"Editar Colaborador - {Colaborador.Nombre}";
            GuardarCommand = new RelayCommand(async () => await GuardarAsync(), () => !string.IsNullOrWhiteSpace(Colaborador.Nombre));
        }

        public CartelPublicitario Colaborador { get; }

        public string WindowTitle { get; }

        public List<TipoColaborador> TiposColaborador { get; } = Enum.GetValues<TipoColaborador>().ToList();

        public ICommand GuardarCommand { get; }

        private async Task GuardarAsync()
        {
            if (string.IsNullOrWhiteSpace(Colaborador.Nombre) || Colaborador.MontoAnual < 0)
            {
                MessageBox.Show("El nombre es obligatorio y el importe anual no puede ser negativo.", "Errores de Validación",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            try
            {
                using var context = new ClubDbContext();
                CartelPublicitario fila;
                if (_esNuevo)
                {
                    fila = new CartelPublicitario { TemporadaId = _temporada.Id, FechaCreacion = DateTime.UtcNow };
                    CopiarDatos(Colaborador, fila);
                    fila.EstaPagado = Colaborador.EstaPagado;
                    fila.FechaPago = Colaborador.EstaPagado ? DateTime.UtcNow : null;
                    context.CartelesPublicitario.Add(fila);
                }
                else
                {
                    var existente = await context.CartelesPublicitario.FindAsync(Colaborador.Id);
                    if (existente == null)
                    {
                        MessageBox.Show("No se encontró el colaborador para editar.", "Error",
                            MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                    fila = existente;
                    CopiarDatos(Colaborador, fila);
                    // The payment date is stamped when the row becomes paid and cleared when it
                    // stops being paid, as TogglePago does in the list.
                    if (Colaborador.EstaPagado && !fila.EstaPagado) fila.FechaPago = DateTime.UtcNow;
                    if (!Colaborador.EstaPagado) fila.FechaPago = null;
                    fila.EstaPagado = Colaborador.EstaPagado;
                    fila.FechaUltimaModificacion = DateTime.UtcNow;
                }

                await context.SaveChangesAsync();

                await HistorialService.LogAsync(
                    _esNuevo ? $"Creado colaborador: {fila.NombreCompleto}" : $"Editado colaborador: {fila.NombreCompleto}",
                    "Carteles", "CartelPublicitario", fila.Id);

                RequestClose?.Invoke(true);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error al guardar colaborador: {ex.Message}", "Error",
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// The fields the form edits; Id, season, dates and the payment state are handled by the
        /// caller.
        /// </summary>
        private static void CopiarDatos(CartelPublicitario origen, CartelPublicitario destino)
        {
            destino.Nombre = origen.Nombre;
            destino.RazonSocial = origen.RazonSocial;
            // DNI_CIF is unique; a blank one is stored as null so that many rows can lack it.
            destino.DNI_CIF = string.IsNullOrWhiteSpace(origen.DNI_CIF) ? null : origen.DNI_CIF.Trim();
            destino.TipoColaborador = origen.TipoColaborador;
            destino.Descripcion = origen.Descripcion;
            destino.Direccion = origen.Direccion;
            destino.Email = origen.Email;
            destino.Telefono = origen.Telefono;
            destino.PersonaContacto = origen.PersonaContacto;
            destino.SitioWeb = origen.SitioWeb;
            destino.RutaFoto = origen.RutaFoto;
            destino.RutaLogo = origen.RutaLogo;
            destino.MontoAnual = origen.MontoAnual;
            destino.Activo = origen.Activo;
            destino.Observaciones = origen.Observaciones;
        }
    }
}
