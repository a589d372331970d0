/*
 * Pairs a list of card elements with a description. It keeps the list reference it is given rather
 * than building its own.
 */
using System.Collections.Generic;
using ClubManager.Models;

namespace ClubManager.ViewModels
{
    public class EntradaElementosMemento : IEntradaMemento
    {
        public string Descripcion { get; }
        public List<ElementoTarjeta> Elementos { get; }

        public EntradaElementosMemento(List<ElementoTarjeta> elementos, string desc)
        {
            Elementos = elementos;
            Descripcion = desc;
        }
    }
}
