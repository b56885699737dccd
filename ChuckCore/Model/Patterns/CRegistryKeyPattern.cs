namespace ChuckCore.Model.Patterns
{
    /// <summary>
    /// A registry key with its hive ("HKEY_CURRENT_USER\Software\..."), or one value of it when
    /// ValueName is set.
    /// </summary>
    public class CRegistryKeyPattern : CPattern
    {
        public string Key { get; internal set; }

        public string ValueName { get; internal set; }

        public CCategoryPattern Category => (CCategoryPattern)Parent;

        public long CategoryId => Category.Id;
    }
}
