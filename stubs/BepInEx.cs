// Stand-in for the plugin loader (BepInEx): the plugin attribute, the plugin base class and a config
// file that is really read and written. Only what the plugin calls, plus the config folder setting.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using BepInEx.Configuration;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public string GUID;

        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
        }
    }

    public static class Paths
    {
        /// <summary>The config folder setting: each plugin's file is GUID.cfg in here.</summary>
        public static string ConfigPath = Path.Combine("BepInEx", "config");
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected ConfigFile Config;

        protected BaseUnityPlugin()
        {
            BepInPlugin info = (BepInPlugin)Attribute.GetCustomAttribute(GetType(), typeof(BepInPlugin));
            Config = new ConfigFile(Path.Combine(Paths.ConfigPath, info.GUID + ".cfg"));
        }
    }
}

namespace BepInEx.Configuration
{
    public class ConfigDefinition
    {
        public string Section;
        public string Key;

        public ConfigDefinition(string section, string key)
        {
            Section = section;
            Key = key;
        }
    }

    public class ConfigDescription
    {
    }

    public class ConfigEntry<T>
    {
        public T Value;
    }

    /// <summary>
    /// Lines are "[Section]", "Key = value" and "#" comments. A bound setting missing from the file
    /// is added with its default and the file is written again, keeping every setting it held.
    /// </summary>
    public class ConfigFile
    {
        private readonly string path;
        private readonly Dictionary<(string, string), string> values = new Dictionary<(string, string), string>();

        public ConfigFile(string path)
        {
            this.path = path;
            if (!File.Exists(path)) return;
            string section = "";
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                int eq = line.IndexOf('=');
                if (line.StartsWith("[") && line.EndsWith("]")) section = line.Substring(1, line.Length - 2).Trim();
                else if (eq > 0 && !line.StartsWith("#")) values[(section, line.Substring(0, eq).Trim())] = line.Substring(eq + 1).Trim();
            }
        }

        public ConfigEntry<T> Bind<T>(ConfigDefinition configDefinition, T defaultValue, ConfigDescription configDescription)
        {
            var id = (configDefinition.Section, configDefinition.Key);
            ConfigEntry<T> entry = new ConfigEntry<T> { Value = defaultValue };
            if (values.TryGetValue(id, out string text))
            {
                entry.Value = (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
                return entry;
            }
            values[id] = defaultValue is bool b ? (b ? "true" : "false") : Convert.ToString(defaultValue, CultureInfo.InvariantCulture);
            Save();
            return entry;
        }

        private void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            List<string> lines = new List<string>();
            foreach (var section in values.GroupBy(v => v.Key.Item1))
            {
                lines.Add("[" + section.Key + "]");
                lines.AddRange(section.Select(v => v.Key.Item2 + " = " + v.Value));
                lines.Add("");
            }
            File.WriteAllLines(path, lines);
        }
    }
}
