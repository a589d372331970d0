using System.Windows;
using ClubManager.Models;
using ClubManager.ViewModels;

namespace ClubManager.Views;

/// <summary>
/// Assigns sponsors to one field banner and removes them; each change is saved at once, and
/// CerrarCommand closes the window.
/// </summary>
public partial class AsignarPatrocinadorWindow : Window
{
    public AsignarPatrocinadorWindow(LonaCampo lonaCampo)
    {
        InitializeComponent();
        Owner = Application.Current.MainWindow;
        DataContext = new AsignarPatrocinadorViewModel(this, lonaCampo);
    }
}
