/*
 * Links an Abonado to a Temporada, with an optional NumeroSocio, a Motivo and a FechaCambio that
 * stays DateTime.MinValue unless set.
 */
using System;

namespace ClubManager.Models
{
    public class AbonadoHistorico
    {
        public int Id { get; set; }

        public int AbonadoId { get; set; }

        public int TemporadaId { get; set; }

        public int? NumeroSocio { get; set; }

        public string Motivo { get; set; } = "";  // "Alta inicial", "Cambio de temporada", "Renovación"

        public DateTime FechaCambio { get; set; }
    }
}
