using System.Windows.Controls;

namespace ClubManager.Views
{
    /// <summary>
    /// The campaigns section; its DataContext is the CampanasViewModel shown by the main window.
    /// </summary>
    public partial class CampanasView : UserControl
    {
        public CampanasView()
        {
            InitializeComponent();
        }
    }
}
