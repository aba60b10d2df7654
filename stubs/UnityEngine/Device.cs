// Stand-in for the device, not a device: PlayerPrefs kept in a text file, and Android's Java bridge,
// which records what is asked and prints each call that returns nothing (startActivity among them).
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static string path = "PlayerPrefs.txt";
        static Dictionary<string, int> values;

        /// <summary>Where the values are kept; setting it reads them anew from there.</summary>
        public static string FilePath
        {
            get => path;
            set
            {
                path = value;
                values = null;
            }
        }

        static Dictionary<string, int> Values => values ??= File.Exists(path)
            ? File.ReadAllLines(path).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
            : new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = value;
        public static void Save() => File.WriteAllLines(path, Values.Select(p => p.Key + "=" + p.Value));

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }
    }

    public class AndroidJavaObject
    {
        readonly string className;
        readonly List<string> calls = new List<string>();

        public AndroidJavaObject(string className, params object[] args) => this.className = className;

        /// <summary>A call that returns an object records itself and gives this object back, as a builder's setters do.</summary>
        public T Call<T>(string method, params object[] args)
        {
            calls.Add(method + "(" + string.Join(", ", args.Select(Describe)) + ")");
            return this is T self ? self : default;
        }

        public void Call(string method, params object[] args) =>
            Debug.Log(className + "." + Call<AndroidJavaObject>(method, args).calls.Last());

        /// <summary>A static field reads as its own name, or as an object of that name.</summary>
        public T GetStatic<T>(string field) =>
            (T)(typeof(T) == typeof(string) ? (object)(className + "." + field) : new AndroidJavaObject(className + "." + field));

        static string Describe(object arg) =>
            arg is AndroidJavaObject o ? o.className + " { " + string.Join(" ", o.calls) + " }" : arg?.ToString();
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
