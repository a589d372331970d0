using System.Windows.Controls;

namespace ClubManager.Views
{
    /// <summary>
    /// The match record section; its DataContext is the RegistroPartidosViewModel that
    /// MainWindow's template shows.
    /// </summary>
    public partial class RegistroPartidosView : UserControl
    {
        public RegistroPartidosView()
        {
            InitializeComponent();
        }
    }
}
