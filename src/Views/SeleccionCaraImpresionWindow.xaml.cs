using System.Windows;

namespace ClubManager.Views
{
    /// <summary>
    /// Asks which side of the card to print: ImprimirAnverso is true for the front, false for the
    /// back, and stays null when the window is cancelled.
    /// </summary>
    public partial class SeleccionCaraImpresionWindow : Window
    {
        public bool? ImprimirAnverso { get; private set; }

        public SeleccionCaraImpresionWindow()
        {
            InitializeComponent();
        }

        private void Anverso_Click(object sender, RoutedEventArgs e)
        {
            ImprimirAnverso = true;
            DialogResult = true;
        }

        private void Reverso_Click(object sender, RoutedEventArgs e)
        {
            ImprimirAnverso = false;
            DialogResult = true;
        }
    }
}
