namespace ClubManager.Models;

/// <summary>
/// Atributo para describir propiedades bool de Permisos que se muestran en la pestaña de Usuarios.
/// Cada propiedad bool marcada con este atributo aparece como checkbox en la UI organizada por Seccion.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public sealed class PermisoInfoAttribute : Attribute
{
    /// <summary>
    /// Columna, Seccion and Nombre are stored exactly as given; Orden defaults to 0 and Visible to
    /// true.
    /// </summary>
    public PermisoInfoAttribute(string columna, string seccion, string nombre, int orden = 0, bool visible = true, bool soloParaAdmin = false)
    {
        Columna = columna;
        Seccion = seccion;
        Nombre = nombre;
        Orden = orden;
        Visible = visible;
    }

    /// <summary>Nombre legible de la columna para la UI</summary>
    public string Columna { get; }

    /// <summary>Sección o módulo al que pertenece (agrupación visual)</summary>
    public string Seccion { get; }

    /// <summary>Nombre descriptivo de la acción para la UI</summary>
    public string Nombre { get; }

    /// <summary>Orden de aparición dentro de la sección</summary>
    public int Orden { get; }

    /// <summary>Si false, no se muestra en la UI (campo legacy o de solo lectura)</summary>
    public bool Visible { get; }
}
