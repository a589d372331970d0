/*
 * Keeps the logged-in user and their permissions in one lazily created shared instance, and raises
 * PropertyChanged whenever either is set so that bound views refresh. Login sets both and stamps
 * the user's last access in UTC; Logout clears both, which turns IsLoggedIn false.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ClubManager.Models;

/// <summary>
/// Singleton que almacena la sesión del usuario actualmente autenticado.
/// </summary>
public sealed class UserSession : INotifyPropertyChanged
{
    private static UserSession? _instance;
    public static UserSession Instance => _instance ??= new UserSession();

    private Usuario? _currentUser;
    private UserPermissions? _currentPermissions;

    /// <summary>
    /// Checks only the user, not the permissions, and raises no change notice of its own.
    /// </summary>
    public bool IsLoggedIn => _currentUser != null;

    public Usuario? CurrentUser
    {
        get => _currentUser;
        private set
        {
            _currentUser = value;
            OnPropertyChanged();
        }
    }

    public UserPermissions? CurrentPermissions
    {
        get => _currentPermissions;
        private set
        {
            _currentPermissions = value;
            OnPropertyChanged();
        }
    }

    public void Login(Usuario user, UserPermissions permissions)
    {
        // The user is set first, so handlers reacting to CurrentUser still see the earlier
        // permissions.
        CurrentUser = user;
        CurrentPermissions = permissions;

        // Actualizar último acceso
        user.UltimoAcceso = DateTime.UtcNow;
    }

    public void Logout()
    {
        CurrentUser = null;
        CurrentPermissions = null;
    }

    public event PropertyChangedEventHandler? PropertyChanged;
    private void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
}
