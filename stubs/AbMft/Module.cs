// The module namespace of the maker's MFT scanner AbMft, which the program imports without taking a type from it.
namespace AbMft.Dtos.Module
{
    internal static class ModuleNamespace
    {
    }
}
