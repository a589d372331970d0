/*
 * Base for the view models: raises PropertyChanged for a property and offers the standard Dispose
 * pattern with a virtual Dispose(bool) for subclasses to override.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ClubManager.ViewModels
{
    public class BaseViewModel : INotifyPropertyChanged, IDisposable
    {
        public event PropertyChangedEventHandler? PropertyChanged;

        public void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns false and raises no notification when the value equals the current one by the
        /// type's default comparer; otherwise it stores the value and notifies under the caller's
        /// property name.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Does nothing here. CsvImportViewModel overrides it to dispose its import service.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
