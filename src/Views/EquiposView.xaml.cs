using System.Windows.Controls;

namespace ClubManager.Views
{
    /// <summary>
    /// The teams section; its DataContext is the EquiposViewModel that MainWindow's template shows.
    /// </summary>
    public partial class EquiposView : UserControl
    {
        public EquiposView()
        {
            InitializeComponent();
        }
    }
}
