/*
 * Collects the errors and warnings found when checking a PVC template. It counts as valid only
 * while the error list is empty, and warnings never affect validity.
 */
namespace ClubManager.Extensions
{
    /// <summary>
    /// Resultado de validación de plantilla PVC
    /// </summary>
    public class ValidationResult
    {
        public List<string> Errors { get; } = new List<string>();
        public List<string> Warnings { get; } = new List<string>();
        public bool IsValid => Errors.Count == 0;
        public bool HasWarnings => Warnings.Count > 0;

        public void AddError(string error) => Errors.Add(error);
        public void AddWarning(string warning) => Warnings.Add(warning);

        public string GetSummary()
        {
            var result = "";

            if (Errors.Count > 0)
                result += $"❌ {Errors.Count} errores\n";

            if (Warnings.Count > 0)
                result += $"⚠️ {Warnings.Count} advertencias\n";

            // With no errors and no warnings, the success message replaces the empty text.
            // Otherwise the count lines remain, and Trim drops the final newline.
            if (IsValid && !HasWarnings)
                result = "✅ Plantilla válida para PVC";

            return result.Trim();
        }
    }
}
