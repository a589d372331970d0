using System.Collections;
using System.Windows;

namespace ClubManager.Views
{
    /// <summary>
    /// Read-only list of a sponsor's banner assignments or poster entries of the season.
    /// </summary>
    public partial class PatrocinadorListaWindow : Window
    {
        public PatrocinadorListaWindow(string titulo, IEnumerable filas)
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            Title = titulo;
            Filas.ItemsSource = filas;
        }
    }
}
