/*
 * Gives two Windows-specific entries fixed identifiers in a long-backed enum.
 */
namespace WashAndGo.Api.Results.ResultTree
{
    #region Window Specific

    public enum WindowsSpecific : long
    {
        oldWindowsInstallation = 636250938084311816,
        windowsUpdateFiles = 636250937830281946
    }

    #endregion
}
