using System.Windows.Controls;

namespace ClubManager.Views
{
    /// <summary>
    /// The Entradas section: the season's matches, shown for an EntradasViewModel.
    /// </summary>
    public partial class EntradasView : UserControl
    {
        public EntradasView()
        {
            InitializeComponent();
        }
    }
}
