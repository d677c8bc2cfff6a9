// A plain stand-in for the Unity engine and its Localization package, with only the members the
// plugin and its start use; the engine itself is not rebuilt.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour
    {
        // Unity calls a behaviour's messages, such as the private Awake and OnDestroy, by name.
        public void SendMessage(string methodName)
        {
            GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(this, null);
        }
    }
}

namespace UnityEngine.Localization
{
    public struct LocaleIdentifier
    {
        public LocaleIdentifier(string code)
        {
            Code = code;
        }

        public string Code { get; }
    }
}

namespace UnityEngine.Localization.Settings
{
    using UnityEngine.Localization.Tables;

    public static class LocalizationSettings
    {
        // The game's one string database.
        public static LocalizedStringDatabase StringDatabase { get; set; } = new LocalizedStringDatabase();
    }

    public class LocalizedStringDatabase
    {
        // Each table the database loads is handed to this postprocessor, when one is set.
        public ITablePostprocessor TablePostprocessor { get; set; }
    }

    public interface ITablePostprocessor
    {
        void PostprocessTable(LocalizationTable table);
    }
}

namespace UnityEngine.Localization.Tables
{
    public class SharedTableData
    {
        public string TableCollectionName { get; set; }
    }

    public abstract class LocalizationTable
    {
        public LocaleIdentifier LocaleIdentifier { get; set; }

        public SharedTableData SharedData { get; set; }

        public string TableCollectionName => SharedData.TableCollectionName;
    }

    public class StringTable : LocalizationTable
    {
        private readonly Dictionary<string, StringTableEntry> entries = new Dictionary<string, StringTableEntry>();

        public void AddEntry(string key, string value)
        {
            entries[key] = new StringTableEntry { Value = value };
        }

        public StringTableEntry GetEntry(string key)
        {
            StringTableEntry entry;
            entries.TryGetValue(key, out entry);
            return entry;
        }
    }

    public class StringTableEntry
    {
        public string Value { get; set; }
    }
}
