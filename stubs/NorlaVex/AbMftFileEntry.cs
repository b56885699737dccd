// Stand-in for the MFT scanner under its former name AbMft (not in this tree): AbMft's FileEntry is NorlaVex's.
namespace AbMft.Dtos.Module
{
    public class FileEntry : NorlaVex.FileSystemScanner.FileEntry
    {
    }
}
