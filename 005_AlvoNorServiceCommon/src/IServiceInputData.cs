namespace AlvoNor.Service.Common
{
    /// <summary>
    /// Every input reports its ComputationType through IComputationType.
    /// </summary>
    public interface IServiceInputData : IComputationType
    {
    }
}
