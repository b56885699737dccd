/*
 * Gives three Windows Update related items fixed long-valued ids.
 */
namespace WashAndGo.Api.Results.ResultTree
{
    public enum WindowsUpdateRelated : long
    {
        oldWindowsInstallation = 636250938084311816,
        windowsUpdateFiles = 636250937830281946,
        windowsUpdateLogs = 634611216668209663,
    }
}
