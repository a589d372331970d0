/*
 * Code-behind of a window that only loads its XAML markup.
 */
using System.Windows;

namespace ClubManager.Views
{
    public partial class WhatsNewWindow : Window
    {
        public WhatsNewWindow()
        {
            InitializeComponent();
        }
    }
}
