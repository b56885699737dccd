/*
 * Separates business from personal use; Business is zero, so it is the default.
 */
namespace SollaRen.Models.Enums
{
    public enum CloudType
    {
        Business,
        Personal,
    }
}
