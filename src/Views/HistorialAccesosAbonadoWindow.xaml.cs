using System.Windows;
using ClubManager.ViewModels;

namespace ClubManager.Views
{
    /// <summary>
    /// A member's match attendance in a season; its CerrarCommand closes it.
    /// </summary>
    public partial class HistorialAccesosAbonadoWindow : Window
    {
        public HistorialAccesosAbonadoWindow(HistorialAccesosAbonadoViewModel vm)
        {
            InitializeComponent();
            DataContext = vm;
        }
    }
}
