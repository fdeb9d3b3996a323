/*
 * Contract for turning one input into a typed result. Helper.ProcessWithService calls the
 * implementation stored in Helper.Connector.
 */
namespace AlvoNor.Service.Common
{
    public interface IServiceConnector
    {
        ResultType ProcessWithService<InputType, ResultType>(InputType data)
            where InputType : IServiceInputData where ResultType : new();
    }
}
