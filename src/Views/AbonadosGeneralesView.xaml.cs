using System.Windows.Controls;

namespace ClubManager.Views
{
    /// <summary>
    /// Abonados generales section. Its DataContext is an AbonadosGeneralesViewModel (given by the
    /// main window's DataTemplate).
    /// </summary>
    public partial class AbonadosGeneralesView : UserControl
    {
        public AbonadosGeneralesView()
        {
            InitializeComponent();
        }
    }
}
