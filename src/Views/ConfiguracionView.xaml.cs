/*
 * Binds this control to a new ConfiguracionViewModel for the given season; no other setup happens
 * here.
 */
using ClubManager.Models;
using ClubManager.Services;
using ClubManager.ViewModels;
using System.Windows.Controls;

namespace ClubManager.Views;

public partial class ConfiguracionView : UserControl
{
    public ConfiguracionView(Temporada temporada)
    {
        InitializeComponent();
        DataContext = new ConfiguracionViewModel(temporada);
    }
}
