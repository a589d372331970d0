/*
 * Code-behind of a user control that only loads its XAML.
 */
using System.Windows.Controls;

namespace ClubManager.Views
{
    public partial class WelcomeView : UserControl
    {
        public WelcomeView()
        {
            InitializeComponent();
        }
    }
}
