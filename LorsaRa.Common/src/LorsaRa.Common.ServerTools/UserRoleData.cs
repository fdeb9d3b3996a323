namespace LorsaRa.Common.ServerTools
{
    /// <summary>
    /// A request to the role server: which user asks for which roles, with the serial ids the
    /// program holds, for which application and in which language.
    /// </summary>
    public class UserRoleData
    {
        public UserRoleData()
        {
        }

        public UserRoleData(string userName, string[] roles, string[] serialIds, string applicationName, string language)
        {
            UserName = userName;
            Roles = roles;
            SerialIds = serialIds;
            ApplicationName = applicationName;
            Language = language;
        }

        public string UserName { get; set; }

        public string[] Roles { get; set; }

        public string[] SerialIds { get; set; }

        public string ApplicationName { get; set; }

        public string Language { get; set; }
    }
}
