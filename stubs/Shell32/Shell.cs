// Stand-in for the Windows shell's COM library (its type library is not here): the shell object, a folder and an
// item of it, as the program names them. No COM object of the shell is one of these types, so a cast of the shell
// object to Shell fails and the caller reads no file details.
namespace Shell32
{
    public interface Shell
    {
        Folder NameSpace(object folder);
    }

    public interface Folder
    {
        FolderItem ParseName(string name);

        string GetDetailsOf(object item, int column);
    }

    public interface FolderItem
    {
    }
}
