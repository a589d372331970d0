using System.Windows;
using ClubManager.Models;
using ClubManager.ViewModels;

namespace ClubManager.Views
{
    /// <summary>
    /// The access log of one match; the ViewModel's Cerrar closes the window.
    /// </summary>
    public partial class RegistroAccesoWindow : Window
    {
        public RegistroAccesoWindow(Partido partido)
        {
            InitializeComponent();
            DataContext = new RegistroAccesoViewModel(partido, Close);
        }
    }
}
