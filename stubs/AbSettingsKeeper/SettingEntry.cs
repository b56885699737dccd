// Stand-in for the maker's AbSettingsKeeper library (not in this tree): one stored setting.
using System;

namespace AbSettingsKeeper
{
    public class SettingEntry
    {
        public SettingEntry()
        {
        }

        public SettingEntry(string key, string category, string value, DateTime? dateValue)
        {
            Key = key;
            Category = category;
            Value = value;
            DateValue = dateValue;
        }

        public long Id { get; set; }

        public string Key { get; set; }

        public string Category { get; set; }

        public string Value { get; set; }

        public DateTime? DateValue { get; set; }
    }
}
