namespace AlvoNor.Service.Common;

/// <summary>
/// ErrorCode is the shared failure signal across all service results.
/// </summary>
public partial interface IServiceResultData
{
}
