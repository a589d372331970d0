using System.Globalization;
using System.Windows.Data;

namespace ClubManager.Helpers
{
    /// <summary>
    /// Turns a dashboard cell count (column, row or span) into device-independent pixels: the
    /// count times the cell size, 120 unless ConverterParameter gives another.
    /// </summary>
    public class CeldasAPixelesConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double celda = 120.0;
            if (parameter != null)
                double.TryParse(parameter.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out celda);
            return value is int n ? n * celda : 0.0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => System.Windows.Data.Binding.DoNothing;
    }
}
