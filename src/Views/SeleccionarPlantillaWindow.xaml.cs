using System.Windows;

namespace ClubManager.Views
{
    /// <summary>
    /// Picks one template from the list given; PlantillaSeleccionada holds it when DialogResult is
    /// true.
    /// </summary>
    public partial class SeleccionarPlantillaWindow : Window
    {
        public object? PlantillaSeleccionada { get; private set; }

        public SeleccionarPlantillaWindow(List<object> plantillas)
        {
            InitializeComponent();
            ListaPlantillas.ItemsSource = plantillas;
            if (plantillas.Count > 0) ListaPlantillas.SelectedIndex = 0;
        }

        private void Cargar_Click(object sender, RoutedEventArgs e)
        {
            if (ListaPlantillas.SelectedItem == null) return;
            PlantillaSeleccionada = ListaPlantillas.SelectedItem;
            DialogResult = true;
        }
    }
}
