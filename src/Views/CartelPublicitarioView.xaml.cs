/*
 * Binds this control to a CartelPublicitarioViewModel created for the season it is given, with no
 * other setup.
 */
using ClubManager.Models;
using ClubManager.ViewModels;
using System.Windows.Controls;

namespace ClubManager.Views;

public partial class CartelPublicitarioView : UserControl
{
    public CartelPublicitarioView(Temporada temporada)
    {
        InitializeComponent();
        DataContext = new CartelPublicitarioViewModel(temporada);
    }
}
