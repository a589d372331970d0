/*
 * Wraps a ticket with a selection flag for a checkbox list. It shows a null barcode as empty text,
 * and it raises SelectionChanged so the owning list can recount its selection.
 */
using System;
using ClubManager.Models;

namespace ClubManager.ViewModels
{
    public class EntradaSelectableViewModel : BaseViewModel
    {
        private bool _isSelected;
        public event Action? SelectionChanged;

        public Entrada Entrada { get; }

        public EntradaSelectableViewModel(Entrada entrada)
        {
            Entrada = entrada;
        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // SelectionChanged fires only when SetProperty returns true, so assigning the
                // current value again raises nothing.
                if (SetProperty(ref _isSelected, value))
                {
                    SelectionChanged?.Invoke();
                }
            }
        }

        // Propiedades para mostrar en UI
        public string CodigoBarras => Entrada.CodigoBarras ?? "";
        public bool Impreso => Entrada.Impreso;
        public bool Usada => Entrada.Usada;
    }
}
