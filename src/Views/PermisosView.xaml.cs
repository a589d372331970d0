using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using ClubManager.ViewModels;

namespace ClubManager.Views;

/// <summary>
/// Usuarios section. Its DataContext is a PermisosViewModel (given by the main window's
/// DataTemplate); the PasswordBox, which cannot be bound, is copied to NuevaPassword and cleared
/// when the ViewModel clears it after creating a user.
/// </summary>
public partial class PermisosView : UserControl
{
    private PermisosViewModel? _viewModel;

    public PermisosView()
    {
        InitializeComponent();
        DataContextChanged += (_, _) =>
        {
            if (_viewModel != null) _viewModel.PropertyChanged -= ViewModel_PropertyChanged;
            _viewModel = DataContext as PermisosViewModel;
            if (_viewModel != null) _viewModel.PropertyChanged += ViewModel_PropertyChanged;
        };
    }

    private void NuevaPasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
    {
        if (_viewModel != null) _viewModel.NuevaPassword = NuevaPasswordBox.Password;
    }

    private void ViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(PermisosViewModel.NuevaPassword)
            && string.IsNullOrEmpty(_viewModel?.NuevaPassword) && NuevaPasswordBox.Password.Length > 0)
            NuevaPasswordBox.Clear();
    }
}
