using System.Windows.Controls;

namespace ClubManager.Views
{
    /// <summary>
    /// The vouchers section; its DataContext is the BonosViewModel that MainWindow's template
    /// shows.
    /// </summary>
    public partial class BonosView : UserControl
    {
        public BonosView()
        {
            InitializeComponent();
        }
    }
}
