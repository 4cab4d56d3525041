using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace Util
{
    /// <summary>
    /// Named values kept as one JSON object in a file. Set writes the file at once.
    /// </summary>
    public class Settings
    {
        private static readonly JsonSerializer serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            Converters = { new VersionConverter() }
        });

        private readonly object sync = new object();
        private readonly string path;
        private JObject values = new JObject();

        public Settings(string path)
        {
            this.path = path;
        }

        public void Load()
        {
            lock (sync)
            {
                // A missing file gives an empty object. Malformed JSON makes Parse throw and keeps
                // the previous values.
                values = File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : new JObject();
            }
        }

        public T Get<T>(string key, T defaultValue)
        {
            JToken token;
            lock (sync)
            {
                token = values[key];
            }
            // The conversion runs outside the lock. It throws when the stored token cannot become
            // T.
            return token == null || token.Type == JTokenType.Null ? defaultValue : token.ToObject<T>(serializer);
        }

        public void Set(string key, object value)
        {
            lock (sync)
            {
                // A null is stored as an explicit JSON null, which Get treats like a missing key.
                values[key] = value == null ? JValue.CreateNull() : JToken.FromObject(value, serializer);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                // The whole object is rewritten on every Set, indented.
                File.WriteAllText(path, values.ToString());
            }
        }
    }
}
