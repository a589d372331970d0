using System.Windows;
using ClubManager.ViewModels;

namespace ClubManager.Views
{
    /// <summary>
    /// The season's members of one pass type.
    /// </summary>
    public partial class TipoAbonoStatsWindow : Window
    {
        public TipoAbonoStatsWindow(TipoAbonoStatsViewModel vm)
        {
            InitializeComponent();
            DataContext = vm;
        }
    }
}
