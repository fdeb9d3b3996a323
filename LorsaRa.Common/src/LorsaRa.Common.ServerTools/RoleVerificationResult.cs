namespace LorsaRa.Common.ServerTools
{
    /// <summary>
    /// The role server's answer for one role. AlvoNor.Core.WPF names a confirmed role Valid, AlvoNor.Core RoleConfirmed.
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
