namespace LorsaRa.Common.ServerTools
{
    /// <summary>
    /// The role server's answer for one role.
    /// </summary>
    public enum RoleVerificationResult
    {
        None,
        RoleConfirmed,
        RoleExpiresSoon,
        RoleExpired,
        OfflineDataAvailable,
        Valid,
        NotLicenced
    }
}
