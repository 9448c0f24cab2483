/*
 * Extension helpers: read an enum member's Description attribute, translate that key through a
 * localization string table, and test a string for a substring with a chosen comparison.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

public static class ExtensionMethods
{
    public static string GetDescription(this Enum value)
    {
        // Single needs exactly one public static field equal to the value, so an integer cast with
        // no named member throws. A member without a Description attribute falls back to its name.
        return ((DescriptionAttribute)Attribute.GetCustomAttribute(
               value.GetType()
               .GetFields(BindingFlags.Public | BindingFlags.Static)
               .Single(x => x.GetValue(null).Equals(value)),
               typeof(DescriptionAttribute)))?.Description 
               ??  value.ToString();
    }

    public static string GetTranslatedDescription(this Enum value)
    {
        string descriptionKey = value.GetDescription();
        var myStringTableEntry = Manager.Instance.stringDB.GetTable("UIStringTable").GetEntry(descriptionKey);
        // If the table has no entry for the key, the untranslated key is returned.
        return  myStringTableEntry != null ? myStringTableEntry.LocalizedValue : descriptionKey;
    }

    /// <summary>
    /// A null source gives a null int? from ?., and null &gt;= 0 is false, so the result is false
    /// instead of an exception.
    /// </summary>
    public static bool Contains(this string source, string value, StringComparison comparisonType) => source?.IndexOf(value, comparisonType) >= 0;
}
