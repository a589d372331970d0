using System.Windows.Controls;

namespace ClubManager.Views
{
    /// <summary>
    /// The surveys section; its DataContext is the EncuestasViewModel shown by the main window.
    /// </summary>
    public partial class EncuestasView : UserControl
    {
        public EncuestasView()
        {
            InitializeComponent();
        }
    }
}
