using System.Windows.Controls;

namespace ClubManager.Views;

/// <summary>
/// Lonas de campo section. Its DataContext is a LonasCampoViewModel, given by the main window's
/// DataTemplate.
/// </summary>
public partial class LonasCampoView : UserControl
{
    public LonasCampoView()
    {
        InitializeComponent();
    }
}
