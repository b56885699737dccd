namespace FusionGlobal.Models
{
    /// <summary>
    /// How freely a file can be used, by role (CU_ owner, U_ BUILTIN\Users, A_ BUILTIN\Administrators)
    /// and rights, from full control (VeryHigh) to read only (VeryLow).
    /// </summary>
    public enum FileAccessPriority
    {
        NotSet,
        CU_VeryHigh,
        CU_High,
        CU_Medium,
        CU_Low,
        CU_VeryLow,
        U_VeryHigh,
        U_High,
        U_Medium,
        U_Low,
        U_VeryLow,
        A_VeryHigh,
        A_High,
        A_Medium,
        A_Low,
        A_VeryLow
    }
}
