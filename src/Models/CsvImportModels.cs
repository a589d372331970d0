namespace ClubManager.Models
{
    /// <summary>
    /// The header and first rows of a CSV file, shown before importing it.
    /// </summary>
    public class CsvImportPreview
    {
        public List<string> Headers { get; set; } = new();
        public List<List<string>> Rows { get; set; } = new();
        public int TotalRows { get; set; }
    }

    /// <summary>
    /// The file to import and, for each of its columns, the member field it fills (empty: not
    /// imported).
    /// </summary>
    public class CsvImportMapping
    {
        public string FilePath { get; set; } = "";
        public List<CsvColumnMapping> Columns { get; set; } = new();
    }

    public class CsvColumnMapping
    {
        public int Index { get; set; }
        public string Header { get; set; } = "";
        public string Field { get; set; } = "";
    }

    /// <summary>
    /// Counts of imported and refused rows, with the reason for each refusal.
    /// </summary>
    public class CsvImportResult
    {
        public int ImportedRows { get; set; }
        public int RejectedRows { get; set; }
        public List<string> Errors { get; set; } = new();
    }
}
