namespace AlvoNor.Service.Common
{
    /// <summary>
    /// Every input reports its ComputationType through IComputationType.
    /// </summary>
    public partial interface IServiceInputData : IComputationType
    {
    }
}
