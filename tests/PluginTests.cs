/*
 * Tests check that the plugin's Awake puts its own table postprocessor on the static string
 * database, and that this postprocessor translates some ru-RU tables after running the one it
 * replaced. They also check that OnDestroy puts the earlier postprocessor back only if nothing
 * else has replaced it since. The constructor gives each test a new database and a counting
 * ChangingPostprocessor. Translate builds a table and runs it through whichever postprocessor is
 * installed at the time.
 */
using System;
using System.IO;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;
using Xunit;

namespace Burmaldyn.Repo.Tests
{
    // The string database is static, so the tests stay in one class and never run at once.
    public sealed class PluginTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test starts with its own database
        /// and its own counter.
        /// </summary>
        private readonly LocalizedStringDatabase database = new LocalizedStringDatabase();
        private readonly ChangingPostprocessor previous = new ChangingPostprocessor();

        public PluginTests()
        {
            LocalizationSettings.StringDatabase = database;
            database.TablePostprocessor = previous;
        }

        [Fact]
        public void StartInstallsTheProcessorThatTranslatesEachTable()
        {
            StringWriter log = new StringWriter();
            // Sends standard output to a buffer, because the stub logger writes there, so the
            // ready message can be checked.
            Console.SetOut(log);
            new BurmaldynPlugin().SendMessage("Awake");
            Assert.Contains("Burmaldyn is ready.", log.ToString());
            // After Awake the database must hold a new postprocessor instead of the one set in the
            // constructor.
            Assert.NotSame(previous, database.TablePostprocessor);

            // A translated value can contain a line break.
            Assert.Equal("Уровень\nпройден", Translate("ru-RU", "Game", "Level complete"));
            Assert.Equal("Здоровье", Translate("ru-RU", "HUD", "Health"));
            // The previous postprocessor changes "Play" first, and the translation overwrites it.
            Assert.Equal("Играть", Translate("ru-RU", "Menu", "Play"));
            Assert.Equal("Беги!", Translate("ru-RU", "Subtitles", "Run!"));
            Assert.Equal("Привет", Translate("ru-RU", "TTS", "Hello"));
            // The key "Credits" has no translation and is not "Play", so the text stays as it was.
            Assert.Equal("Credits", Translate("ru-RU", "Menu", "Credits"));
            // Each of the six Translate calls above reached the previous postprocessor once,
            // including the call that translated nothing.
            Assert.Equal(6, previous.Calls);
        }

        [Fact]
        public void OtherTablesAreLeftAlone()
        {
            new BurmaldynPlugin().SendMessage("Awake");

            // The locale is written in a different case here but still matches, so the locale
            // check ignores case.
            Assert.Equal("Играть", Translate("RU-ru", "Menu", "Play"));
            Assert.Equal("Play (changed)", Translate("en-US", "Menu", "Play"));
            // Only the listed collections are translated, so the change made by the previous
            // postprocessor stays.
            Assert.Equal("Play (changed)", Translate("ru-RU", "Credits", "Play"));
            // A table without SharedData has no collection name, so it is left alone and no
            // exception is thrown.
            Assert.Equal("Play (changed)", Translate("ru-RU", null, "Play"));
        }

        [Fact]
        public void UnloadRestoresThePreviousPostprocessorUnlessReplaced()
        {
            BurmaldynPlugin plugin = new BurmaldynPlugin();
            plugin.SendMessage("Awake");
            plugin.SendMessage("OnDestroy");
            // Unloading right after Awake puts back the exact postprocessor object that was there
            // before.
            Assert.Same(previous, database.TablePostprocessor);

            plugin = new BurmaldynPlugin();
            plugin.SendMessage("Awake");
            ChangingPostprocessor later = new ChangingPostprocessor();
            database.TablePostprocessor = later;
            plugin.SendMessage("OnDestroy");
            // Another component replaced the postprocessor after Awake, so OnDestroy keeps that
            // one.
            Assert.Same(later, database.TablePostprocessor);
        }

        // Loads a one-entry table, whose text is its key, as the string database does.
        private string Translate(string locale, string collection, string key)
        {
            StringTable table = new StringTable { LocaleIdentifier = new LocaleIdentifier(locale) };
            if (collection != null)
            {
                table.SharedData = new SharedTableData { TableCollectionName = collection };
            }

            // The text equals the key, so an entry that is not translated returns its own key.
            table.AddEntry(key, key);
            database.TablePostprocessor.PostprocessTable(table);
            return table.GetEntry(key).Value;
        }

        private sealed class ChangingPostprocessor : ITablePostprocessor
        {
            internal int Calls { get; private set; }

            public void PostprocessTable(LocalizationTable table)
            {
                Calls++;
                // This cast works here because Translate only ever passes StringTables; GetEntry
                // returns null when the table has no "Play" key.
                StringTableEntry entry = ((StringTable)table).GetEntry("Play");
                if (entry != null)
                {
                    entry.Value = "Play (changed)";
                }
            }
        }
    }
}
