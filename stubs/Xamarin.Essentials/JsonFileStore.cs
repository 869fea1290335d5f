// Stand-in for Xamarin.Essentials: the key/value file behind Preferences and SecureStorage, a JSON
// object in the phone's folder, read on each call and written on each change.
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Xamarin.Essentials
{
    sealed class JsonFileStore
    {
        static readonly object Gate = new object();
        readonly string fileName;

        public JsonFileStore(string fileName)
        {
            this.fileName = fileName;
        }

        public JToken Get(string key)
        {
            lock (Gate)
            {
                return Load(PathOf()).TryGetValue(key, out var token) ? token : null;
            }
        }

        /// <summary>Stores <paramref name="value"/> under <paramref name="key"/>; null removes the key.</summary>
        public void Set(string key, JToken value)
        {
            lock (Gate)
            {
                var path = PathOf();
                var data = Load(path);
                if (value == null || value.Type == JTokenType.Null)
                {
                    if (!data.Remove(key))
                    {
                        return;
                    }
                }
                else
                {
                    data[key] = value;
                }
                Save(path, data);
            }
        }

        /// <summary>Removes <paramref name="key"/>; answers whether it was there.</summary>
        public bool Remove(string key)
        {
            lock (Gate)
            {
                var path = PathOf();
                var data = Load(path);
                if (!data.Remove(key))
                {
                    return false;
                }
                Save(path, data);
                return true;
            }
        }

        string PathOf() => Path.Combine(PhoneSettings.Home, fileName);

        static JObject Load(string path)
        {
            if (!File.Exists(path))
            {
                return new JObject();
            }
            var text = File.ReadAllText(path);
            return string.IsNullOrWhiteSpace(text) ? new JObject() : JObject.Parse(text);
        }

        static void Save(string path, JObject data)
        {
            var temp = path + ".tmp";
            File.WriteAllText(temp, data.ToString(Formatting.Indented));
            if (File.Exists(path))
            {
                File.Replace(temp, path, null);
            }
            else
            {
                File.Move(temp, path);
            }
        }
    }
}
