/*
 * Ways a newer release can be judged a new major version.
 */
namespace AbApi
{
    public enum NewMajorVersionDefinedBy
    {
        HigherMajorVersionNumber,
        HigherAppYear,
        HigherAppYearAndMajorVersionNumber
    }
}
