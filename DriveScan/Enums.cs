/*
 * Enumerations shared across the scanner: deletion methods, the kind of an indexed entry, and one
 * Status code set used by the callbacks of every operation.
 */
namespace DriveScan
{
    /// <summary>
    /// Every member has an explicit value from 0 to 8, so the numbers stay fixed when stored or
    /// compared as integers.
    /// </summary>
    public enum DeleteMethod
    {
        SIMPLE = 0,
        RECYCLEBIN = 1,
        SHREDDER_FAST = 2,
        SHREDDER_GOST = 3,
        SHREDDER_DOD_E = 4,
        SHREDDER_SHNEIER = 5,
        SHREDDER_VSITR = 6,
        SHREDDER_DOD_ECE = 7,
        SHREDDER_GUTMANN = 8,
    }

    /// <summary>
    /// Sqlite stores DIRECTORY as 'd', FILE as 'f' and UNDEFINED as 'u'; on reading back only 'd'
    /// becomes DIRECTORY and every other type becomes FILE.
    /// </summary>
    public enum EntryType
    {
        UNDEFINED = 0,
        FILE = 1,
        DIRECTORY = 2,
    }

    /// <summary>
    /// Codes are grouped by prefix for each operation and numbered from 0 to 54 without gaps, so
    /// the numeric value alone identifies a code when it is passed through the delegates.
    /// </summary>
    public enum Status
    {
        MFT_START = 0,
        MFT_ROOTHANDLE_CREATED = 1,
        MFT_JOURNAL_CREATED = 2,
        MFT_BEGIN_READING_MFT_ENTRIES = 3,
        MFT_READING_FINISHED = 4,
        MFT_ERROR = 5,
        MFT_DATABASE_ERROR = 6,
        MFT_CREATING_DIRECTORY_ENTRIES = 7,
        MFT_WRITING_DIRECOTRIES_TO_DATABASE = 8,
        MFT_CREATING_AND_WRITING_FILE_ENTRIES = 9,
        MFT_FINISHED = 10,
        DRIVESCAN_STARTED = 11,
        DRIVESCAN_SCANNING = 12,
        DRIVESCAN_ERROR = 13,
        DRIVESCAN_INDEXING_FAULT = 14,
        DRIVESCAN_FINISHED = 15,
        INDEX_CREATED = 16,
        INDEX_COULD_NOT_BE_CREATED = 17,
        DB_CONNECTION_FAIL = 18,
        DB_FILE_DONT_EXISTS = 19,
        DB_FILE_DELETING_FAULT = 20,
        DB_FILE_DELETED = 21,
        GS_SIZE_CALCULATED = 22,
        GS_FILE_OR_DIR_NAME_IS_NULL_OR_ZERO = 23,
        GS_INSUFFICIENT_ACCESS_RIGHTS = 24,
        GS_FILE_OR_DIR_NOT_EXISTING = 25,
        GS_DIRECTORY_READING_ERROR = 26,
        BACKUP_COMPLETE = 27,
        BACKUP_FOLDER_CAN_NOT_BE_CREATED = 28,
        BACKUP_ERROR = 29,
        BACKUP_ADDING_FILE_TO_FILETABLE = 30,
        BACKUP_SAVING_FILE = 31,
        BACKUP_FILE_TO_LARGE_FOR_BACKUP = 32,
        BACKUP_FILENAME_BAD_FORMAT = 33,
        BACKUP_DELETING_ERROR = 34,
        BACKUP_DELETED = 35,
        RESTORE_COMPLETE = 36,
        RESTORE_FILE_ERROR = 37,
        RESTORE_BACKUPFILE_NOT_EXIST = 38,
        RESTORE_DESTINATION_PATH_NOT_EXISTS = 39,
        RESTORE_FILE_CAN_NOT_BE_RESTORED = 40,
        RESTORE_FILE_RESTORED = 41,
        RESTORE_FILE_EXISTS = 42,
        RESTORE_THREAD_ERROR = 43,
        DELETE_FILE_OR_DIRECTORY_NOT_EXIST = 44,
        DELETE_FILE_OR_DIR_DELETED = 45,
        DELETE_FILE_OR_DIR_DELETE_ERROR = 46,
        DELETE_THREAD_PARAMETER_ERROR = 47,
        DELETE_FILE_DELETED = 48,
        DELETE_CREATING_FILETABLE = 49,
        DELETE_BEGIN_DELETING = 50,
        WORKING_LIST_IS_NULL_OR_EMPTY = 51,
        /// <summary>
        /// These last three codes carry no operation prefix and serve as general outcomes.
        /// </summary>
        ABORTED = 52,
        ERROR = 53,
        ARGUMENT_ERROR = 54,
    }
}
