namespace AlvoNor.Service
{
    /// <summary>
    /// Start of the calculation service: a console process with no window that the desktop program
    /// starts and stops; it answers one request after the other until it is killed.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var service = new CalculationService();

            while (true)
            {
                service.ProcessRequest();
            }
        }
    }
}
