/*
 * Holds one option's vote count and percentage; BarWidth triples the percentage, capped at 300.
 */
namespace ClubManager.ViewModels;

public class ResultadoOpcion
{
    public string Texto { get; set; } = "";
    public int Votos { get; set; }
    public double Porcentaje { get; set; }
    public double BarWidth => Math.Min(Porcentaje * 3, 300);
}
