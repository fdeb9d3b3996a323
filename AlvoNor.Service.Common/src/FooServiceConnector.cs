/*
 * Stub connector that ignores its input and returns a new result with IsValid set to true.
 */
using System.Reflection;

namespace AlvoNor.Service.Common
{
    public class FooServiceConnector : IServiceConnector
    {
        public ResultType ProcessWithService<InputType, ResultType>(InputType data)
            where InputType : IServiceInputData where ResultType : new()
        {
            // Keeping one boxed copy in result lets the reflected write reach a struct ResultType.
            // ResultType must have a public field named IsValid.
            object result = new ResultType();

            typeof(ResultType).GetField("IsValid").SetValue(result, true);

            return (ResultType)result;
        }
    }
}
