/*
 * Wraps a school student model with a UI selection flag. It re-raises the model's Impreso change
 * notification as its own, and fires a parameterless event when the selection changes.
 */
using System;
using System.ComponentModel.DataAnnotations;


namespace ClubManager.ViewModels
{
    public class AlumnoEscuelaSelectableViewModel : BaseViewModel
    {
        private bool _isSelected;

        public ClubManager.Models.AlumnoEscuela Alumno { get; }

        public AlumnoEscuelaSelectableViewModel(ClubManager.Models.AlumnoEscuela alumno)
        {
            Alumno = alumno;
            // Only Impreso changes are forwarded, under the same property name. Other model
            // property changes are not re-raised by this wrapper.
            Alumno.PropertyChanged += (_, e) =>
            {
                if (e.PropertyName == nameof(ClubManager.Models.AlumnoEscuela.Impreso))
                {
                    OnPropertyChanged(nameof(ClubManager.Models.AlumnoEscuela.Impreso));
                }
            };
        }

        // Estado de selección en la UI
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // SelectionChanged fires only when SetProperty reports that the value changed.
                if (SetProperty(ref _isSelected, value))
                {
                    SelectionChanged?.Invoke();
                }
            }
        }

        public event Action? SelectionChanged;

        public void NotifyPropertyChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }
    }
}
