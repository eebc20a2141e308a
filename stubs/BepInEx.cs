// Stand-in for BepInEx (host): the plug-in base class with its logger, its config file under
// BepInEx/config/ of the folder the game starts in, and the loader that adds plug-ins.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public readonly string GUID, Name, Version;
        public BepInPlugin(string GUID, string Name, string Version) { this.GUID = GUID; this.Name = Name; this.Version = Version; }
    }

    public class PluginInfo
    {
        public string Location;
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected ManualLogSource Logger { get; }
        public ConfigFile Config { get; }
        public PluginInfo Info { get; }

        protected BaseUnityPlugin()
        {
            BepInPlugin metadata = GetType().GetCustomAttribute<BepInPlugin>();
            Logger = new ManualLogSource(metadata.Name);
            Config = new ConfigFile(Path.Combine(Directory.GetCurrentDirectory(), "BepInEx", "config", metadata.GUID + ".cfg"));
            Info = new PluginInfo { Location = GetType().Assembly.Location };
        }
    }
}

namespace BepInEx.Bootstrap
{
    public static class Chainloader
    {
        /// <summary>Adds each plug-in class of the assembly to one manager object, so that its Awake runs.</summary>
        public static void LoadPlugins(Assembly assembly)
        {
            var manager = new GameObject("BepInEx_Manager");
            foreach (Type plugin in assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(BaseUnityPlugin)) && t.GetCustomAttribute<BepInPlugin>() != null))
                manager.AddComponent(plugin);
        }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        public readonly string SourceName;
        public ManualLogSource(string sourceName) { SourceName = sourceName; }
    }
}

namespace BepInEx.Configuration
{
    public class ConfigEntry<T>
    {
        /// <summary>
        /// This is a plain field in this stub, so setting it neither saves the file nor raises a
        /// change event. In BepInEx, Value is a property whose setter does both.
        /// </summary>
        public T Value;
    }

    /// <summary>A file of "[Section]" headers and "Key = value" lines; read on creation, written on each bind.</summary>
    public class ConfigFile
    {
        readonly string path;
        readonly Dictionary<(string, string), string> values = new Dictionary<(string, string), string>();
        readonly List<(string section, string key, string description)> bound = new List<(string, string, string)>();

        public ConfigFile(string path)
        {
            this.path = path;
            if (!File.Exists(path)) return;
            string section = "";
            foreach (string line in File.ReadAllLines(path).Select(l => l.Trim()))
            {
                if (line.StartsWith("[") && line.EndsWith("]")) section = line.Substring(1, line.Length - 2);
                else if (!line.StartsWith("#") && line.Contains("="))
                    values[(section, line.Substring(0, line.IndexOf('=')).Trim())] = line.Substring(line.IndexOf('=') + 1).Trim();
            }
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            // Binding the same section and key again makes a new entry and writes the key twice in
            // the file, whereas BepInEx returns the entry already bound.
            var entry = new ConfigEntry<T> { Value = defaultValue };
            // A value that can't be read keeps the default, which is written back.
            if (values.TryGetValue((section, key), out string text))
                try { entry.Value = (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(text); } catch (Exception) { }
            values[(section, key)] = Convert.ToString(entry.Value, CultureInfo.InvariantCulture);
            bound.Add((section, key, description));
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllLines(path, bound.GroupBy(b => b.section).SelectMany(s =>
                new[] { "[" + s.Key + "]", "" }.Concat(s.SelectMany(b => new[] { "## " + b.description, b.key + " = " + values[(s.Key, b.key)], "" }))));
            return entry;
        }
    }
}
