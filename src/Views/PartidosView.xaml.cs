using System.Windows.Controls;

namespace ClubManager.Views
{
    /// <summary>
    /// The matches section; its DataContext is the PartidosViewModel that MainWindow's template
    /// shows.
    /// </summary>
    public partial class PartidosView : UserControl
    {
        public PartidosView()
        {
            InitializeComponent();
        }
    }
}
