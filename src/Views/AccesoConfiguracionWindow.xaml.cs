using System.Windows;
using ClubManager.ViewModels;

namespace ClubManager.Views
{
    /// <summary>
    /// Gate access settings, opened with ShowDialog from the Registro de partidos section: Guardar
    /// sets DialogResult.
    /// </summary>
    public partial class AccesoConfiguracionWindow : Window
    {
        private readonly AccesoConfiguracionViewModel _vm;

        public AccesoConfiguracionWindow()
        {
            InitializeComponent();
            _vm = new AccesoConfiguracionViewModel();
            // The ViewModel empties PinAcceso after loading, saving or removing the PIN; the box
            // follows it.
            _vm.PropertyChanged += (_, e) =>
            {
                if (e.PropertyName == nameof(AccesoConfiguracionViewModel.PinAcceso) && _vm.PinAcceso.Length == 0)
                    PinBox.Clear();
            };
            DataContext = _vm;
        }

        private void PinBox_PasswordChanged(object sender, RoutedEventArgs e) => _vm.PinAcceso = PinBox.Password;
    }
}
