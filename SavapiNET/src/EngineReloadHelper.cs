using System;
using System.IO;

namespace SavapiNET
{
    /// <summary>
    /// Copies the engine's files to a folder of their own, so a reload reads them there while
    /// the engine folder stays free for an update. Dispose deletes the copy.
    /// </summary>
    public class EngineReloadHelper : IDisposable
    {
        private readonly string engineDirectory;

        public EngineReloadHelper(string engineDirectory)
        {
            this.engineDirectory = engineDirectory;
            MovedDirectory = Path.Combine(Path.GetTempPath(), "EngineReload-" + Guid.NewGuid().ToString("N"));
        }

        public string MovedDirectory { get; }

        public void MoveEngineFiles()
        {
            Directory.CreateDirectory(MovedDirectory);
            foreach (var file in Directory.GetFiles(engineDirectory))
            {
                File.Copy(file, Path.Combine(MovedDirectory, Path.GetFileName(file)), true);
            }
        }

        public void Dispose()
        {
            if (Directory.Exists(MovedDirectory))
            {
                Directory.Delete(MovedDirectory, true);
            }
        }
    }
}
