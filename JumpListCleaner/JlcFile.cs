/*
 * Holds two internal string fields, AppName and FileName, with no behaviour.
 */
namespace JumpListCleaner
{
    class JlcFile
    {
        internal string AppName;
        internal string FileName;
    }
}
