/*
 * Attached property that lets bound data supply a DataGrid's columns as an
 * ObservableCollection<DataGridColumn>. Whenever a new value is set, the grid's existing columns
 * are cleared and refilled from the collection.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace ClubManager.Helpers
{
    public static class DataGridColumnsHelper
    {
        public static readonly DependencyProperty AutoColumnsProperty =
            DependencyProperty.RegisterAttached("AutoColumns",
                typeof(ObservableCollection<DataGridColumn>),
                typeof(DataGridColumnsHelper),
                new PropertyMetadata(null, OnAutoColumnsChanged));

        public static void SetAutoColumns(DependencyObject element, ObservableCollection<DataGridColumn> value) =>
            element.SetValue(AutoColumnsProperty, value);

        public static ObservableCollection<DataGridColumn> GetAutoColumns(DependencyObject element) =>
            (ObservableCollection<DataGridColumn>)element.GetValue(AutoColumnsProperty);

        /// <summary>
        /// Copies the collection once per assignment and does not subscribe to CollectionChanged,
        /// so later additions appear only after a new collection is assigned. Setting null just
        /// clears the grid, and attaching the property to anything other than a DataGrid does
        /// nothing. WPF refuses to add a column instance that another DataGrid already owns.
        /// </summary>
        private static void OnAutoColumnsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not DataGrid grid) return;
            grid.Columns.Clear();
            if (e.NewValue is ObservableCollection<DataGridColumn> cols)
                foreach (var c in cols) grid.Columns.Add(c);
        }
    }
}
