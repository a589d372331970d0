using ClubManager.Models;

namespace ClubManager.ViewModels
{
    /// <summary>
    /// Wraps one SolicitudAbonado as a row of the web requests list.
    /// </summary>
    public class SolicitudSelectableViewModel : BaseViewModel
    {
        public SolicitudAbonado Solicitud { get; }

        public SolicitudSelectableViewModel(SolicitudAbonado solicitud)
        {
            Solicitud = solicitud;
        }
    }
}
