namespace LorsaRa.Common
{
    /// <summary>
    /// Sent when the program is started again while it runs: the second start hands its command
    /// line to the first and ends.
    /// </summary>
    public class NewAppInstanceLaunchedMessage
    {
        public NewAppInstanceLaunchedMessage(string[] arguments)
        {
            Arguments = arguments ?? new string[0];
        }

        public string[] Arguments { get; }
    }
}
