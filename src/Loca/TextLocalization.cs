using System;
using System.Linq;
using UnityEngine;

namespace Loca
{
    /// <summary>
    /// the texts by key in the selected language, read from Resources/Localization.txt
    /// (tab separated: the first row is "key" and the language names, then a row a key)
    /// </summary>
    public static class TextLocalization
    {
        private static string[][] table;
        private static int language;

        public static string[] AvailableLanguages => table[0].Skip(1).ToArray();

        public static void Init()
        {
            table = Resources.Load<TextAsset>("Localization").text
                .Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(line => line.Split('\t')).ToArray();
        }

        public static void SelectLanguage(int index)
        {
            language = index;
        }

        public static string Get(string key)
        {
            return table.First(row => row[0] == key)[language + 1];
        }
    }
}
