using System.Windows;
using ClubManager.Models;

namespace ClubManager.Views
{
    /// <summary>
    /// Edits one sponsor's assignment to a field banner; the caller saves it when DialogResult is true.
    /// </summary>
    public partial class EditarAsignacionWindow : Window
    {
        public EditarAsignacionWindow(LonaPatrocinador asignacion)
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            DataContext = asignacion;
        }

        private void Guardar_Click(object sender, RoutedEventArgs e) => DialogResult = true;
    }
}
