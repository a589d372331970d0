/*
 * Pairs an optional student-state value with display text, which ToString returns for list
 * display.
 */
using System.ComponentModel.DataAnnotations;

namespace ClubManager.ViewModels
{
    public class EstadoAlumnoFilterItem
    {
        public ClubManager.Models.EstadoAlumnoEscuela? Value { get; set; }
        public string Texto { get; set; } = "";
        public override string ToString() => Texto;
    }
}
