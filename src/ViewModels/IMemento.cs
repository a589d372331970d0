namespace ClubManager.ViewModels
{
    /// <summary>
    /// Interfaz para el patrón Memento que permite deshacer/rehacer cambios
    /// </summary>
    public interface IMemento
    {
        /// <summary>
        /// Descripción del cambio para mostrar en la UI
        /// </summary>
        string Descripcion { get; }
    }
}
