/*
 * Declares a disposable CSV import contract: previewing a file, importing through a column mapping
 * into a given Temporada, and listing available field names.
 */
using ClubManager.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ClubManager.Services
{
    public interface ICsvImportService : IDisposable
    {
        Task<CsvImportPreview> PreviewCsvFileAsync(string filePath);
        Task<CsvImportResult> ImportDataAsync(CsvImportMapping mapping, Temporada temporada);
        List<string> GetAvailableFields();
    }
}
