/*
 * Result contract that exposes an error code. Helper only checks whether the code is non-empty.
 */
namespace AlvoNor.Service.Common
{
    public partial interface IServiceResultData
    {
        string ErrorCode { get; set; }
    }
}
