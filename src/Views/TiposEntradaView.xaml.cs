using System.Windows;
using System.Windows.Controls;
using ClubManager.Models;
using ClubManager.ViewModels;

namespace ClubManager.Views
{
    /// <summary>
    /// The ticket types of one match, in a window hosting TiposEntradaViewModel.
    /// </summary>
    public partial class TiposEntradaView : Window
    {
        public TiposEntradaView(Partido partido)
        {
            InitializeComponent();
            DataContext = new TiposEntradaViewModel(partido);
        }

        /// <summary>
        /// A template picked in a row's combo is saved through PlantillaChangedCommand with that
        /// row; the selection the binding makes when the row is drawn is not a change.
        /// </summary>
        private void Plantilla_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is not ComboBox { DataContext: TipoEntrada tipo } combo) return;
            if (!combo.IsDropDownOpen && !combo.IsKeyboardFocusWithin) return;
            if (DataContext is TiposEntradaViewModel vm && vm.PlantillaChangedCommand.CanExecute(tipo))
                vm.PlantillaChangedCommand.Execute(tipo);
        }
    }
}
