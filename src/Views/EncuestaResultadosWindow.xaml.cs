using System.Windows;
using ClubManager.Models;
using ClubManager.ViewModels;

namespace ClubManager.Views
{
    /// <summary>
    /// Shows a survey's results (completed responses only); display only.
    /// </summary>
    public partial class EncuestaResultadosWindow : Window
    {
        public EncuestaResultadosWindow(Encuesta encuesta)
        {
            InitializeComponent();
            DataContext = new EncuestaResultadosViewModel(encuesta);
        }
    }
}
