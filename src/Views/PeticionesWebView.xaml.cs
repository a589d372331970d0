using System.Windows.Controls;

namespace ClubManager.Views
{
    /// <summary>
    /// Peticiones web section. Its DataContext is a PeticionesWebViewModel (given by the main
    /// window's DataTemplate).
    /// </summary>
    public partial class PeticionesWebView : UserControl
    {
        public PeticionesWebView()
        {
            InitializeComponent();
        }
    }
}
