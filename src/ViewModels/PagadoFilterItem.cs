/*
 * Labelled optional-bool filter option; ToString returns the label.
 */
namespace ClubManager.ViewModels
{
    public class PagadoFilterItem
    {
        public string Texto { get; set; } = "";
        public bool? Value { get; set; }
        public override string ToString() => Texto;
    }
}
