// AbMft's module namespace, which the program imports without taking a type from it. A namespace is seen from another
// assembly only through a type in it, so it holds one internal class.
namespace AbMft.Dtos.Module
{
    internal static class ModuleNamespace
    {
    }
}
