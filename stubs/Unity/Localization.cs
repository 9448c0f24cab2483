// Stand-in for Unity's Localization package. No string tables ship with the project, so a string that
// a table lacks reads as its key and GetTable(..).GetEntry(key) is null.
using System;

namespace UnityEngine.Localization
{
    public class Locale { }
}

namespace UnityEngine.Localization.Tables
{
    public class StringTableEntry
    {
        public string LocalizedValue { get; }
    }

    public class StringTable
    {
        public StringTableEntry GetEntry(string key) => null;
    }
}

namespace UnityEngine.Localization.Settings
{
    using UnityEngine.Localization.Tables;

    public class LocalizedStringDatabase
    {
        public string GetLocalizedString(string tableReference, string key) => key;
        public StringTable GetTable(string tableReference) => new StringTable();
    }

    public static class LocalizationSettings
    {
        private static Locale selectedLocale;

        public static LocalizedStringDatabase StringDatabase { get; } = new LocalizedStringDatabase();

        public static event Action<Locale> SelectedLocaleChanged;

        public static Locale SelectedLocale
        {
            get => selectedLocale;
            set
            {
                selectedLocale = value;
                SelectedLocaleChanged?.Invoke(value);
            }
        }

        internal static void ClearListeners() => SelectedLocaleChanged = null;
    }
}
