// Stand-in for the maker's AbSettingsKeeper library (not in this tree): how a settings keeper stores its entries.
namespace AbSettingsKeeper.Managers
{
    public enum ManagerType
    {
        XML
    }
}
