// Stand-in for Unity Mod Manager: the mod's entry, its info from Info.json and its settings file.
using System;
using System.IO;
using System.Xml.Serialization;

namespace UnityModManagerNet
{
    public class UnityModManager
    {
        public class ModInfo
        {
            public string Id;
            public string AssemblyName;
            public string EntryMethod;
        }

        public class ModEntry
        {
            public ModInfo Info;
            // The mod's folder.
            public string Path;
            public ModLogger Logger = new ModLogger();
            public Func<ModEntry, bool, bool> OnToggle;
            public Action<ModEntry> OnGUI;
            public Action<ModEntry> OnSaveGUI;

            public class ModLogger
            {
            }
        }

        public class ModSettings
        {
            public virtual void Save(ModEntry modEntry)
            {
                Save(this, modEntry);
            }

            public static void Save<T>(T data, ModEntry modEntry) where T : ModSettings
            {
                using (var writer = File.CreateText(SettingsPath(modEntry)))
                {
                    new XmlSerializer(data.GetType()).Serialize(writer, data);
                }
            }

            public static T Load<T>(ModEntry modEntry) where T : ModSettings, new()
            {
                var path = SettingsPath(modEntry);
                if (!File.Exists(path))
                {
                    return new T();
                }

                // A settings file that fails to deserialize throws here; UMM's Load catches the
                // error, logs it and returns a new T.
                using (var reader = File.OpenText(path))
                {
                    return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
                }
            }

            private static string SettingsPath(ModEntry modEntry)
            {
                return Path.Combine(modEntry.Path, "Settings.xml");
            }
        }
    }
}
