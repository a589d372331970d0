using System.Collections.ObjectModel;
using System.Linq;
using ClubManager.Models;

namespace ClubManager.ViewModels
{
    /// <summary>
    /// ViewModel para la vista de estadísticas de un Tipo de Abono específico
    /// Muestra los socios que tienen ese tipo de abono y sus datos
    /// </summary>
    public class TipoAbonoStatsViewModel : BaseViewModel
    {
        public TipoAbono TipoAbono { get; }
        public ObservableCollection<Abonado> Abonados { get; }

        public TipoAbonoStatsViewModel(TipoAbono tipoAbono, System.Collections.Generic.IEnumerable<Abonado> todosAbonados)
        {
            TipoAbono = tipoAbono;
            Abonados = new ObservableCollection<Abonado>(
                todosAbonados.Where(a => a.TipoAbonoId == tipoAbono.Id));
        }
    }
}
