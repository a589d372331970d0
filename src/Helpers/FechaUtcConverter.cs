using System.Globalization;
using System.Windows.Data;

namespace ClubManager.Helpers
{
    /// <summary>
    /// For a DatePicker bound to a date stored as "timestamp with time zone": the picked day comes
    /// back with Kind Utc, since Npgsql refuses to write a DateTime of Kind Unspecified there.
    /// </summary>
    public class FechaUtcConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => value;

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
            value is DateTime fecha ? DateTime.SpecifyKind(fecha, DateTimeKind.Utc) : value;
    }
}
