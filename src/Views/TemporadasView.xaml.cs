using System.Windows.Controls;

namespace ClubManager.Views;

/// <summary>
/// Temporadas section: season cards, the compare panel and the season commands. Its DataContext
/// is a TemporadasViewModel (given by the main window's DataTemplate).
/// </summary>
public partial class TemporadasView : UserControl
{
    public TemporadasView()
    {
        InitializeComponent();
    }
}
