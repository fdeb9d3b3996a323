namespace AlvoNor.Service.Common
{
    /// <summary>
    /// Reports which calculation an input requests.
    /// </summary>
    public interface IComputationType
    {
        ComputationTypeOptions ComputationType { get; }
    }
}
