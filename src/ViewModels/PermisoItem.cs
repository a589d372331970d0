/*
 * Exposes one boolean property of a shared UserPermissions object as a bindable item, reading and
 * writing it by reflection. The display fields are copied once from the attribute. The checked
 * state lives only in the permissions object. Blocking stops writes through IsChecked, but
 * SetSinBloqueo still writes.
 */
using ClubManager.Models;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace ClubManager.ViewModels;

public sealed class PermisoItem : INotifyPropertyChanged
{
    private readonly PropertyInfo _prop;
    private readonly UserPermissions _permisos;
    private bool _bloqueado;

    /// <summary>
    /// The prop must be a bool property of UserPermissions, because IsChecked casts the value it
    /// reads to bool.
    /// </summary>
    public PermisoItem(PropertyInfo prop, UserPermissions permisos, PermisoInfoAttribute info)
    {
        _prop = prop;
        _permisos = permisos;

        NombrePropiedad = prop.Name;
        Nombre = info.Nombre;
        Columna = info.Columna;
        Seccion = info.Seccion;
        Orden = info.Orden;
        Visible = info.Visible;
    }

    public string NombrePropiedad { get; }
    public string Nombre { get; }
    public string Columna { get; }
    public string Seccion { get; }
    public int Orden { get; }
    public bool Visible { get; }

    public bool Bloqueado
    {
        get => _bloqueado;
        set
        {
            _bloqueado = value;
            OnPropertyChanged(nameof(Bloqueado));
            // Editable is computed from _bloqueado, so it needs its own change notice.
            OnPropertyChanged(nameof(Editable));
        }
    }

    public bool Editable => !_bloqueado;

    public bool IsChecked
    {
        get => (bool)_prop.GetValue(_permisos)!;
        set
        {
            // The write and the notice happen only when unblocked and the value differs.
            if (!_bloqueado && (bool)_prop.GetValue(_permisos)! != value)
            {
                _prop.SetValue(_permisos, value);
                OnPropertyChanged(nameof(IsChecked));
            }
        }
    }

    /// <summary>
    /// Sets the value even when blocked.
    /// </summary>
    public void SetSinBloqueo(bool value)
    {
        // This has no equality check, so it raises IsChecked even when the value is unchanged.
        _prop.SetValue(_permisos, value);
        OnPropertyChanged(nameof(IsChecked));
    }

    public event PropertyChangedEventHandler? PropertyChanged;
    private void OnPropertyChanged([CallerMemberName] string? name = null)
        => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
}
