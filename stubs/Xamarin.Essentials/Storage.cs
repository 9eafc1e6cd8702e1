// Stand-in for Xamarin.Essentials' Preferences, SecureStorage and FileSystem: key/value settings kept in JSON files in the
// device data folder (WAREHOUSE_DEVICE_DATA, else ~/.warehouse-device), so they survive a restart as on a phone.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        /// <summary>
        /// Settings go to this JSON file in this stub, whereas Xamarin.Essentials on Android keeps
        /// them in the app's SharedPreferences.
        /// </summary>
        const string File = "preferences.json";

        public static string Get(string key, string defaultValue) => DeviceFile.Read(File, values => values.TryGetValue(key, out var v) ? v.GetString() : defaultValue);

        public static bool Get(string key, bool defaultValue) => DeviceFile.Read(File, values => values.TryGetValue(key, out var v) ? v.GetBoolean() : defaultValue);

        public static int Get(string key, int defaultValue) => DeviceFile.Read(File, values => values.TryGetValue(key, out var v) ? v.GetInt32() : defaultValue);

        // As on Android, setting a string to null removes the key.
        public static void Set(string key, string value) => DeviceFile.Write(File, values =>
        {
            if (value == null)
            {
                values.Remove(key);
            }
            else
            {
                values[key] = JsonSerializer.SerializeToElement(value);
            }
        });

        public static void Set(string key, bool value) => DeviceFile.Write(File, values => values[key] = JsonSerializer.SerializeToElement(value));

        public static void Set(string key, int value) => DeviceFile.Write(File, values => values[key] = JsonSerializer.SerializeToElement(value));
    }

    /// <summary>
    /// Values are written to the file unencrypted in this stub, whereas Xamarin.Essentials on
    /// Android encrypts each value with a key held in the Android Keystore before storing it.
    /// </summary>
    public static class SecureStorage
    {
        const string File = "secure-storage.json";

        public static Task<string> GetAsync(string key) =>
            Task.FromResult(DeviceFile.Read(File, values => values.TryGetValue(key, out var v) ? v.GetString() : null));

        public static Task SetAsync(string key, string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }
            DeviceFile.Write(File, values => values[key] = JsonSerializer.SerializeToElement(value));
            return Task.CompletedTask;
        }
    }

    /// <summary>The device's data folder, read on each use: WAREHOUSE_DEVICE_DATA, else ~/.warehouse-device.</summary>
    public static class FileSystem
    {
        public static string AppDataDirectory
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable("WAREHOUSE_DEVICE_DATA");
                return string.IsNullOrEmpty(folder)
                    ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".warehouse-device")
                    : folder;
            }
        }
    }

    // One JSON object per file; each call reads the file, so a restarted app (or another data folder) sees what is there.
    static class DeviceFile
    {
        static readonly object Gate = new object();

        static string PathOf(string file) => Path.Combine(FileSystem.AppDataDirectory, file);

        public static T Read<T>(string file, Func<Dictionary<string, JsonElement>, T> read)
        {
            lock (Gate)
            {
                return read(Load(PathOf(file)));
            }
        }

        public static void Write(string file, Action<Dictionary<string, JsonElement>> change)
        {
            lock (Gate)
            {
                var path = PathOf(file);
                var values = Load(path);
                change(values);
                Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
                System.IO.File.WriteAllText(path, JsonSerializer.Serialize(values, new JsonSerializerOptions { WriteIndented = true }));
            }
        }

        static Dictionary<string, JsonElement> Load(string path) =>
            System.IO.File.Exists(path)
                ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(System.IO.File.ReadAllText(path))
                : new Dictionary<string, JsonElement>();
    }
}
