/*
 * Wraps an Abonado for a selectable list, adding a selection flag and a printing flag. Changes to
 * the wrapped Abonado's Impreso are passed on as this object's own Impreso change. Selection
 * changes raise SelectionChanged for any listener.
 */
using System;
using ClubManager.Models;
using ClubManager.Helpers;

namespace ClubManager.ViewModels
{
    public class AbonadoSelectableViewModel : BaseViewModel
    {
        private bool _isSelected;
        private bool _isPrinting;

        public Abonado Abonado { get; }

        public bool IsPrinting
        {
            get => _isPrinting;
            set => SetProperty(ref _isPrinting, value);
        }

        public AbonadoSelectableViewModel(Abonado abonado)
        {
            Abonado = abonado;

            // 🔥 Escuchar cambios desde Abonado
            Abonado.PropertyChanged += (_, e) =>
            {
                if (e.PropertyName == nameof(Abonado.Impreso))
                {
                    OnPropertyChanged(nameof(Impreso));
                }
            };
        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // SelectionChanged fires only when SetProperty reports a new value, so assigning
                // the same state again raises nothing.
                if (SetProperty(ref _isSelected, value))
                {
                    SelectionChanged?.Invoke();
                }
            }
        }

        public event Action? SelectionChanged;

        /// <summary>
        /// Only Impreso is passed on automatically, so callers use this to refresh PagoTexto or
        /// ColorPago.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }

        public bool Impreso => Abonado.Impreso;
        public string PagoTexto => Abonado.PagoTexto;
        public string ColorPago => Abonado.ColorPago;
    }
}
