/*
 * Overrides the Russian strings in the game's Unity localization tables with translations embedded
 * in the plugin assembly. At startup the plugin loads five tab-separated resources into one
 * dictionary per table. It then installs a table postprocessor on the string database that wraps
 * whichever postprocessor was already installed. Each time a table loads, the earlier
 * postprocessor runs first, and then matching keys in ru-RU string tables are overwritten. On
 * teardown the earlier postprocessor is restored only if this one is still the installed one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using BepInEx;
using BepInEx.Logging;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;

namespace Burmaldyn.Repo
{
    [BepInPlugin("examplemodder.repo.burmaldyn", "Burmaldyn REPO", "1.0.1")]
    public sealed class BurmaldynPlugin : BaseUnityPlugin
    {
        private LocalizedStringDatabase database;
        private RussianTableProcessor processor;

        private void Awake()
        {
            try
            {
                // Translations load before the database is touched, so a missing or malformed
                // resource throws here and the postprocessor is never installed.
                IDictionary<string, Dictionary<string, string>> translations =
                    RussianTableProcessor.LoadTranslations();
                database = LocalizationSettings.StringDatabase;
                // The current postprocessor is captured before being replaced so the new one can
                // call it and keep the chain intact.
                processor = new RussianTableProcessor(
                    translations,
                    database.TablePostprocessor,
                    Logger);
                database.TablePostprocessor = processor;
                Logger.LogInfo("Burmaldyn is ready. Select Russian in the game settings.");
            }
            catch (Exception ex)
            {
                Logger.LogError("Could not initialize Burmaldyn: " + ex);
            }
        }

        private void OnDestroy()
        {
            // If some other component replaced the postprocessor after this one, putting back
            // Previous would drop theirs, so the restore happens only while this instance is still
            // current.
            if (database != null && processor != null
                && ReferenceEquals(database.TablePostprocessor, processor))
            {
                database.TablePostprocessor = processor.Previous;
            }
        }
    }

    internal sealed class RussianTableProcessor : ITablePostprocessor
    {
        /// <summary>
        /// Each name selects both the embedded resource "Burmaldyn.Repo.&lt;name&gt;.tsv" and the
        /// table collection whose entries that resource overrides.
        /// </summary>
        private static readonly string[] TableNames =
        {
            "Game",
            "HUD",
            "Menu",
            "Subtitles",
            "TTS"
        };

        private readonly IDictionary<string, Dictionary<string, string>> translations;
        private readonly ManualLogSource logger;

        internal ITablePostprocessor Previous { get; private set; }

        internal RussianTableProcessor(
            IDictionary<string, Dictionary<string, string>> translations,
            ITablePostprocessor previous,
            ManualLogSource logger)
        {
            this.translations = translations;
            this.logger = logger;
            Previous = previous;
        }

        public void PostprocessTable(LocalizationTable table)
        {
            if (Previous != null)
            {
                // The earlier postprocessor runs before the overrides so that these values win
                // over anything it wrote.
                Previous.PostprocessTable(table);
            }

            StringTable stringTable = table as StringTable;
            // Non-string tables, other locales and tables without shared data pass through
            // untouched; the locale code is compared without regard to case.
            if (stringTable == null
                || !"ru-RU".Equals(stringTable.LocaleIdentifier.Code, StringComparison.OrdinalIgnoreCase)
                || stringTable.SharedData == null)
            {
                return;
            }

            string tableName = stringTable.TableCollectionName;
            Dictionary<string, string> entries;
            // Collections outside TableNames have no dictionary and are left unchanged.
            if (!translations.TryGetValue(tableName, out entries))
            {
                return;
            }

            int changed = 0;
            foreach (KeyValuePair<string, string> item in entries)
            {
                // Keys missing from the table are skipped rather than added. Only real changes are
                // counted, so 10 rows of which 3 already match log 7.
                StringTableEntry entry = stringTable.GetEntry(item.Key);
                if (entry != null && entry.Value != item.Value)
                {
                    entry.Value = item.Value;
                    changed++;
                }
            }

            logger.LogDebug("Applied " + changed + " Burmaldyn strings to " + tableName + ".");
        }

        internal static Dictionary<string, Dictionary<string, string>> LoadTranslations()
        {
            Dictionary<string, Dictionary<string, string>> result =
                new Dictionary<string, Dictionary<string, string>>(StringComparer.Ordinal);
            Assembly assembly = typeof(RussianTableProcessor).Assembly;
            // The second argument makes invalid UTF-8 bytes throw instead of being turned into
            // replacement characters.
            UTF8Encoding encoding = new UTF8Encoding(false, true);

            foreach (string tableName in TableNames)
            {
                string resourceName = "Burmaldyn.Repo." + tableName + ".tsv";
                using (Stream stream = assembly.GetManifestResourceStream(resourceName))
                {
                    if (stream == null)
                    {
                        throw new InvalidDataException("Missing translation resource " + resourceName);
                    }

                    Dictionary<string, string> entries = new Dictionary<string, string>(StringComparer.Ordinal);
                    using (StreamReader reader = new StreamReader(stream, encoding))
                    {
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            int separator = line.IndexOf('\t');
                            // A row needs exactly one tab after a non-empty key: "a\tb" passes,
                            // while "\tb" (separator 0) and "a\tb\tc" are rejected. An empty value
                            // such as "a\t" is allowed.
                            if (separator <= 0 || line.IndexOf('\t', separator + 1) >= 0)
                            {
                                throw new InvalidDataException("Invalid translation row in " + resourceName);
                            }

                            // Add throws on a repeated key, so a duplicate fails the whole load.
                            // The two-character sequence backslash-n in a value becomes a real
                            // newline.
                            entries.Add(
                                line.Substring(0, separator),
                                line.Substring(separator + 1).Replace("\\n", "\n"));
                        }
                    }

                    result.Add(tableName, entries);
                }
            }

            return result;
        }
    }
}
