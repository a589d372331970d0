using ClubManager.Models;
using ClubManager.ViewModels;
using System.Windows;

namespace ClubManager
{
    public class AbonadoGeneralSelectableViewModel : BaseViewModel
    {
        private bool _isSelected;
        private bool _isPrinting;

        public AbonadoGeneral AbonadoGeneral { get; }

        public AbonadoGeneralSelectableViewModel(AbonadoGeneral abonadoGeneral)
        {
            AbonadoGeneral = abonadoGeneral;
            // The handler keeps this wrapper reachable from the model for as long as the model
            // lives, because it is never unsubscribed.
            AbonadoGeneral.PropertyChanged += (_, e) =>
            {
                if (e.PropertyName == nameof(AbonadoGeneral.Impreso))
                {
                    // Re-raising the whole AbonadoGeneral property makes bindings that go through
                    // the wrapper refresh when only Impreso changed.
                    OnPropertyChanged(nameof(AbonadoGeneral));
                }
            };
        }

        /// <summary>
        /// Indica si el elemento está seleccionado para imprimir.
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // SelectionChanged fires only on a real change, because SetProperty reports false
                // when the value is the same.
                if (SetProperty(ref _isSelected, value))
                {
                    // Notificar al ViewModel padre que la selección ha cambiado
                    SelectionChanged?.Invoke();
                }
            }
        }

        /// <summary>
        /// Indica si esta persona está siendo impresa actualmente
        /// </summary>
        public bool IsPrinting
        {
            get => _isPrinting;
            set => SetProperty(ref _isPrinting, value);
        }

        /// <summary>
        /// Evento que se dispara cuando cambia el estado de selección
        /// </summary>
        public event System.Action? SelectionChanged;

        /// <summary>
        /// Método para notificar cambios en propiedades específicas
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            // This lets code outside the class raise change notification for any property name,
            // including AbonadoGeneral itself.
            OnPropertyChanged(propertyName);
        }
    }
}
