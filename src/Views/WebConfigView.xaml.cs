using System.Windows.Controls;

namespace ClubManager.Views
{
    /// <summary>
    /// Web section: the public website's theme and content. Its DataContext is a
    /// WebConfigViewModel (given by the main window's DataTemplate).
    /// </summary>
    public partial class WebConfigView : UserControl
    {
        public WebConfigView()
        {
            InitializeComponent();
        }
    }
}
