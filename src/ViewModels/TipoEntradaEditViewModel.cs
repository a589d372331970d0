using System;
using System.Windows;
using System.Windows.Input;
using ClubManager.Commands;
using ClubManager.Data;
using ClubManager.Models;

namespace ClubManager.ViewModels
{
    /// <summary>
    /// Edits a match's ticket type by binding Nombre and Precio straight to the TipoEntrada entity.
    /// Save validates it, adds or updates it depending on its Id, refreshes the parent list and
    /// closes the dialog; Cancel refreshes and closes without saving.
    /// </summary>
    public class TipoEntradaEditViewModel : BaseViewModel
    {
        private readonly Partido _partido;
        private readonly TiposEntradaViewModel? _parentVm;
        private TipoEntrada _tipoEntrada;

        public ICommand SaveCommand { get; }
        public ICommand CancelCommand { get; }

        public Action? CloseAction { get; set; }

        public TipoEntradaEditViewModel(Partido partido, TipoEntrada? tipoEntrada = null, TiposEntradaViewModel? parentVm = null)
        {
            _partido = partido;
            _parentVm = parentVm;
            // A new ticket type is linked to the match through PartidoId.
            _tipoEntrada = tipoEntrada ?? new TipoEntrada { PartidoId = partido.Id };

            SaveCommand = new RelayCommand(Save);
            CancelCommand = new RelayCommand(Cancel);
        }

        public string Nombre
        {
            get => _tipoEntrada.Nombre;
            // Writes into the entity at once, so the instance passed in already holds typed values
            // before Save.
            set { _tipoEntrada.Nombre = value; OnPropertyChanged(nameof(Nombre)); }
        }

        public decimal Precio
        {
            get => _tipoEntrada.Precio;
            set { _tipoEntrada.Precio = value; OnPropertyChanged(nameof(Precio)); }
        }

        private void Save()
        {
            if (string.IsNullOrWhiteSpace(Nombre))
            {
                MessageBox.Show("El nombre del tipo de entrada es obligatorio.", "Validación", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Zero is accepted, so a free ticket type is allowed.
            if (Precio < 0)
            {
                MessageBox.Show("El precio debe ser mayor o igual a 0.", "Validación", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            using (var context = new ClubDbContext())
            {
                // An Id of 0 means the row was never saved. Update attaches the entity and marks
                // all of its properties for writing.
                if (_tipoEntrada.Id == 0)
                {
                    context.TiposEntrada.Add(_tipoEntrada);
                }
                else
                {
                    context.TiposEntrada.Update(_tipoEntrada);
                }
                // There is no try/catch here, so a database error exits before the refresh and
                // close.
                context.SaveChanges();

                _parentVm?.Refresh();
                CloseAction?.Invoke();
            }
        }

        private void Cancel()
        {
            _parentVm?.Refresh();
            CloseAction?.Invoke();
        }
    }
}
