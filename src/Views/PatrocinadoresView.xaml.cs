using System.Windows.Controls;

namespace ClubManager.Views;

/// <summary>
/// Patrocinadores section. Its DataContext is a PatrocinadoresViewModel, given by the main
/// window's DataTemplate.
/// </summary>
public partial class PatrocinadoresView : UserControl
{
    public PatrocinadoresView()
    {
        InitializeComponent();
    }
}
