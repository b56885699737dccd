using ChuckCore.Model.Interfaces;
using ChuckCore.Model.Patterns;

namespace ChuckCore.Model
{
    /// <summary>
    /// A registry key (with its hive) found by a pattern, or one of its values.
    /// </summary>
    public class RegistryKeyState : AbstractState, ICountableEntriesState
    {
        public RegistryKeyState(CRegistryKeyPattern registryKeyPattern, string key, string valueName, long numberOfCountableEntries)
            : base(registryKeyPattern)
        {
            RegistryKeyPattern = registryKeyPattern;
            Key = key;
            ValueName = valueName;
            NumberOfCountableEntries = numberOfCountableEntries;
        }

        public CRegistryKeyPattern RegistryKeyPattern { get; }

        public string Key { get; }

        public string ValueName { get; }

        /// <summary>
        /// An empty value name counts as the key itself, like null.
        /// </summary>
        public bool IsRegistryValue => !string.IsNullOrEmpty(ValueName);

        public long NumberOfCountableEntries { get; }

        public override string GetName() => IsRegistryValue ? Key + "\\" + ValueName : Key;

        /// <summary>
        /// For a key this is the part after the last backslash: "HKEY_CURRENT_USER\Software\Foo"
        /// gives "Foo". A key with no backslash is returned whole, because LastIndexOf gives -1.
        /// </summary>
        public override string GetSimpleName() => IsRegistryValue ? ValueName : Key.Substring(Key.LastIndexOf('\\') + 1);
    }
}
