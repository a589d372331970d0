/*
 * Three Ids map to their own template properties, and any other DashboardWidget gets
 * DefaultTemplate. The templates are assigned from outside through these properties, and a
 * property left unset yields null for the widgets it covers.
 */
using System.Windows.Controls;
using ClubManager.ViewModels;

namespace ClubManager.Helpers
{
    /// <summary>
    /// Selector de templates que elige el DataTemplate correcto según el Id del widget.
    /// </summary>
    public class WidgetTemplateSelector : DataTemplateSelector
    {
        public System.Windows.DataTemplate GestoresConAbonadosListaTemplate { get; set; }
        public System.Windows.DataTemplate PeñasConAbonadosListaTemplate { get; set; }
        public System.Windows.DataTemplate TiposAbonoListaTemplate { get; set; }
        public System.Windows.DataTemplate DefaultTemplate { get; set; }

        public override System.Windows.DataTemplate SelectTemplate(object item, System.Windows.DependencyObject container)
        {
            if (item is DashboardWidget widget)
            {
                // The switch compares strings exactly and case-sensitively, including the ñ in
                // "peñas_con_abonados_lista".
                switch (widget.Id)
                {
                    case "gestores_con_abonados_lista":
                        return GestoresConAbonadosListaTemplate;
                    case "peñas_con_abonados_lista":
                        return PeñasConAbonadosListaTemplate;
                    case "tipos_abono_lista":
                        return TiposAbonoListaTemplate;
                    default:
                        return DefaultTemplate;
                }
            }
            // Items that are not DashboardWidget fall back to the base implementation.
            return base.SelectTemplate(item, container);
        }
    }
}
