using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ApiSup.Models;
using Newtonsoft.Json;
using Setup;

namespace SavapiHelper
{
    /// <summary>
    /// Files taken out of use. Each is kept in the quarantine folder as {Id}.qua, its bytes
    /// inverted so it can neither run nor be found again, beside {Id}.json telling where it
    /// came from; metadata.json lists every item at once.
    /// </summary>
    public class Quarantine
    {
        private const string MetadataFile = "metadata.json";
        private readonly object sync = new object();
        private string folder;

        public List<QuarantineItem> Items { get; private set; } = new List<QuarantineItem>();

        /// <summary>
        /// Loads the items from the list of all; false when it cannot be read.
        /// </summary>
        public bool TryLoadFromMetadata(string quarantineFolder)
        {
            lock (sync)
            {
                folder = quarantineFolder;
                try
                {
                    Items = JsonConvert.DeserializeObject<List<QuarantineItem>>(File.ReadAllText(Path.Combine(folder, MetadataFile))) ?? new List<QuarantineItem>();
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Loads the items from their own files.
        /// </summary>
        public void Load(string quarantineFolder)
        {
            lock (sync)
            {
                folder = quarantineFolder;
                Items = Directory.GetFiles(folder, "*.json")
                                 .Where(file => Path.GetFileName(file) != MetadataFile)
                                 .Select(file => JsonConvert.DeserializeObject<QuarantineItem>(File.ReadAllText(file)))
                                 .ToList();
            }
        }

        public void Add(FoundIssuesFileStatusData data)
        {
            lock (sync)
            {
                var item = new QuarantineItem
                {
                    Id = Guid.NewGuid().ToString("N"),
                    OriginalPath = data.FileDetails.Name,
                    MalwareName = data.MalwareInfo.Name,
                    Date = DateTime.Now
                };
                var content = File.ReadAllBytes(item.OriginalPath);
                for (var i = 0; i < content.Length; i++) content[i] ^= 0xFF;
                File.WriteAllBytes(Path.Combine(folder, item.Id + ".qua"), content);
                File.WriteAllText(Path.Combine(folder, item.Id + ".json"), JsonConvert.SerializeObject(item));
                Items.Add(item);
                SaveMetadata();
            }
        }

        public void Delete(QuarantineItem item)
        {
            lock (sync)
            {
                File.Delete(Path.Combine(folder, item.Id + ".qua"));
                File.Delete(Path.Combine(folder, item.Id + ".json"));
                Items.Remove(item);
                SaveMetadata();
            }
        }

        private void SaveMetadata()
        {
            File.WriteAllText(Path.Combine(folder, MetadataFile), JsonConvert.SerializeObject(Items));
        }
    }

    /// <summary>
    /// The scans done, kept in history.json of the history folder.
    /// </summary>
    public class History
    {
        private readonly string file;

        public History(string folder)
        {
            file = Path.Combine(folder, "history.json");
            Items = File.Exists(file) ? JsonConvert.DeserializeObject<List<HistoryFile>>(File.ReadAllText(file)) : new List<HistoryFile>();
        }

        public List<HistoryFile> Items { get; }

        public void Add(HistoryFile historyFile)
        {
            lock (Items) Items.Add(historyFile);
        }

        public void Save()
        {
            lock (Items) File.WriteAllText(file, JsonConvert.SerializeObject(Items, Formatting.Indented));
        }
    }

    /// <summary>
    /// Files and folders the user lets be, kept in AlwaysAllowed.json of the documents folder.
    /// </summary>
    public class AlwaysAllowed
    {
        public static string FilePath => Path.Combine(Helper.DocumentsFolder, "AlwaysAllowed.json");

        public static List<AlwaysAllowedItem> Items { get; private set; }

        public static AlwaysAllowed Load()
        {
            Items = File.Exists(FilePath) ? JsonConvert.DeserializeObject<List<AlwaysAllowedItem>>(File.ReadAllText(FilePath)) : new List<AlwaysAllowedItem>();
            return new AlwaysAllowed();
        }
    }
}
