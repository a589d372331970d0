/*
 * Stores print settings for each list section in one indented JSON file, as a dictionary keyed by
 * the section's enum name. Both public methods start by reading the whole file through LoadStore,
 * which gives an empty store when the file is missing or cannot be read or parsed. SaveConfig
 * changes one entry and writes the whole store back.
 */
using System.IO;
using System.Text.Json;
using ClubManager.Models;

namespace ClubManager.Services
{
    /// <summary>
    /// Keeps the list print settings, one ListPrintSectionConfig per section, in
    /// %APPDATA%\ClubManager\listprint.json.
    /// </summary>
    public class ListPrintConfigService : IListPrintConfigService
    {
        private const string FolderName = "ClubManager";
        private const string FileName = "listprint.json";

        private readonly string _filePath;

        /// <summary>
        /// The default path sits under the user's roaming application data folder.
        /// </summary>
        public ListPrintConfigService()
            : this(Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), FolderName, FileName))
        {
        }

        /// <summary>
        /// The folder of this path need not exist yet; SaveConfig creates it before writing.
        /// </summary>
        public ListPrintConfigService(string filePath)
        {
            _filePath = filePath;
        }

        /// <summary>
        /// Never null: a section with nothing saved, or an unreadable file, gives the defaults with
        /// an empty column list.
        /// </summary>
        public ListPrintSectionConfig LoadConfig(ListPrintSection section)
        {
            var store = LoadStore();
            // An entry that is present but deserialized as null is treated like a missing one.
            if (store.Sections.TryGetValue(section.ToString(), out var config) && config != null)
            {
                // Section is set from the argument, so whatever the file held under that key comes
                // back with the section that was asked for.
                config.Section = section;
                config.Columns ??= new();
                return config;
            }
            return new ListPrintSectionConfig { Section = section };
        }

        public void SaveConfig(ListPrintSectionConfig config)
        {
            // Reading the store again before changing one key keeps the other sections' saved
            // settings in the rewritten file.
            var store = LoadStore();
            config.LastModified = DateTime.UtcNow;
            store.Sections[config.Section.ToString()] = config;

            Directory.CreateDirectory(Path.GetDirectoryName(_filePath)!);
            File.WriteAllText(_filePath,
                JsonSerializer.Serialize(store, new JsonSerializerOptions { WriteIndented = true }));
        }

        private ListPrintConfigStore LoadStore()
        {
            try
            {
                if (!File.Exists(_filePath)) return new ListPrintConfigStore();
                var store = JsonSerializer.Deserialize<ListPrintConfigStore>(File.ReadAllText(_filePath))
                            ?? new ListPrintConfigStore();
                // A file with a null or absent Sections value still gives a usable dictionary for
                // the lookups and writes.
                store.Sections ??= new();
                return store;
            }
            catch (Exception)
            {
                return new ListPrintConfigStore();
            }
        }
    }
}
