using System.Windows.Controls;

namespace ClubManager.Views
{
    /// <summary>
    /// The raffles section; its DataContext is the SorteosViewModel shown by the main window.
    /// </summary>
    public partial class SorteosView : UserControl
    {
        public SorteosView()
        {
            InitializeComponent();
        }
    }
}
