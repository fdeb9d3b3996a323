namespace LorsaRa.Common.ServerTools
{
    /// <summary>
    /// The role server's answer for one role. 008 names a confirmed role Valid, 006 RoleConfirmed.
    /// </summary>
    public enum RoleVerificationResult
    {
        None,
        RoleConfirmed,
        RoleExpiresSoon,
        RoleExpired,
        OfflineDataAvailable,
        NotLicenced = 6,
        Valid = RoleConfirmed
    }
}
