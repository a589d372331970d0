/*
 * Edits one ticket of a given ticket type in a dialog. The constructor either wraps an existing
 * entity or builds a new one tied to the type with both flags off, and the bound properties write
 * straight into that entity. Save adds or updates it in a fresh context, reloads the parent list
 * and closes through CloseAction.
 */
using System;
using System.Windows.Input;
using ClubManager.Commands;
using ClubManager.Data;
using ClubManager.Models;

namespace ClubManager.ViewModels
{
    public class EntradaEditViewModel : BaseViewModel
    {
        private readonly TipoEntrada _tipoEntrada;
        private readonly EntradasTipoViewModel? _parentVm;
        private Entrada _entrada;

        public EntradaEditViewModel(TipoEntrada tipoEntrada, Entrada? entrada = null, EntradasTipoViewModel? parentVm = null)
        {
            _tipoEntrada = tipoEntrada;
            _parentVm = parentVm;
            _entrada = entrada ?? new Entrada
            {
                TipoEntradaId = tipoEntrada.Id,
                Usada = false,
                Impreso = false
            };

            SaveCommand = new RelayCommand(Save);
            CancelCommand = new RelayCommand(Cancel);
        }

        /// <summary>
        /// An Id of zero marks an entity not yet stored. Save uses the same test to choose between
        /// Add and Update.
        /// </summary>
        public string WindowTitle => _entrada.Id == 0 ? "Nueva Entrada" : "Editar Entrada";
        public string SubTitle => $"Tipo: {_tipoEntrada.Nombre} | Precio: {_tipoEntrada.Precio:C}";

        public string CodigoBarras
        {
            get => _entrada.CodigoBarras;
            set { _entrada.CodigoBarras = value; OnPropertyChanged(); }
        }

        public bool Usada
        {
            get => _entrada.Usada;
            set { _entrada.Usada = value; OnPropertyChanged(); }
        }

        public bool Impreso
        {
            get => _entrada.Impreso;
            set { _entrada.Impreso = value; OnPropertyChanged(); }
        }

        // Commands
        public ICommand SaveCommand { get; }
        public ICommand CancelCommand { get; }
        /// <summary>
        /// Assigned by the hosting window. When it is left null, Save and Cancel still run, but
        /// nothing closes.
        /// </summary>
        public Action? CloseAction { get; set; }

        private void Save()
        {
            using (var context = new ClubDbContext())
            {
                if (_entrada.Id == 0)
                    context.Entradas.Add(_entrada);
                else
                    context.Entradas.Update(_entrada);

                context.SaveChanges();
                _parentVm?.RefreshEntradas();
                CloseAction?.Invoke();
            }
        }

        private void Cancel()
        {
            // The property setters have already changed the shared entity in memory. Reloading the
            // parent replaces its rows with fresh database copies, so unsaved edits from this
            // dialog do not stay visible in the list.
            _parentVm?.RefreshEntradas();
            CloseAction?.Invoke();
        }
    }
}
