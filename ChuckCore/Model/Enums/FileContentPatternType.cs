namespace ChuckCore.Model.Enums
{
    /// <summary>
    /// Each value selects which processor kind handles a file pattern; renaming values may break
    /// stored configuration.
    /// </summary>
    public enum FileContentPatternType
    {
        REGULAR_EXPRESSION,
        INI_FILE,
        SQLITE_DATABASE,
        OFFICE_FILE_METADATA_CLEANER,
        WINDOWS_EVENT_LOGS_CLEANER,
        WINDOWS_RESTORE_POINTS_CLEANER,
        WINDOWS_INDEX_DAT_BROWSER_HISTORY_CONTENT_CLEANER,
        JUMP_LISTS,
    }
}
