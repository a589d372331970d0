namespace ClubManager.ViewModels
{
    /// <summary>
    /// Interfaz Memento para clases que pueden guardar y restaurar su estado interno
    /// </summary>
    public interface IEntradaMemento
    {
        /// <summary>
        /// A readable description of this entry, matching IMemento's member.
        /// </summary>
        string Descripcion { get; }
    }
}
