namespace AlvoNor.Service.Common
{
    /// <summary>
    /// Implemented only by the Leelcoil results. Helper checks ErrorCode but takes no action on it.
    /// </summary>
    public interface IServiceResultData
    {
        string ErrorCode { get; set; }
    }
}
