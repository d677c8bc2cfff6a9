// A plain stand-in for the game with BepInEx: it starts the plugin as Unity does, loads one string
// table from the command line (locale, collection, file of key<TAB>text rows) through the string
// database's postprocessor, prints the table's rows and unloads the plugin.
using System;
using System.Collections.Generic;
using System.IO;
using Burmaldyn.Repo;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;

BurmaldynPlugin plugin = new BurmaldynPlugin();
plugin.SendMessage("Awake");

StringTable table = new StringTable
{
    LocaleIdentifier = new LocaleIdentifier(args[0]),
    SharedData = new SharedTableData { TableCollectionName = args[1] }
};
List<string> keys = new List<string>();
foreach (string line in File.ReadAllLines(args[2]))
{
    string[] row = line.Split('\t');
    table.AddEntry(row[0], row[1]);
    keys.Add(row[0]);
}

ITablePostprocessor postprocessor = LocalizationSettings.StringDatabase.TablePostprocessor;
if (postprocessor != null)
{
    postprocessor.PostprocessTable(table);
}

foreach (string key in keys)
{
    Console.WriteLine(key + "\t" + table.GetEntry(key).Value);
}

plugin.SendMessage("OnDestroy");
