namespace LorsaRa.Common.ServerTools
{
    /// <summary>
    /// The role server's answer for one requested role.
    /// </summary>
    public class UserRoleResult
    {
        public string Role { get; set; }

        public RoleVerificationResult Result { get; set; }

        /// <summary>
        /// The serial id the server keeps for the user and role.
        /// </summary>
        public string SerialId { get; set; }
    }
}
