using System;

namespace AlvoNor.Service.Common
{
    public static class Helper
    {
        public static IServiceConnector Connector;

        /// <summary>
        /// Runs a query through the configured connector. Any exception, including a null
        /// Connector, is swallowed and default(ResultType) is returned: null for class results, and
        /// IsValid false for struct results.
        /// </summary>
        public static ResultType ProcessWithService<InputType, ResultType>(this InputType data)
            where InputType : IServiceInputData where ResultType : new()
        {
            try
            {
                // Process query with the configured service connector and return result
                ResultType result = Connector.ProcessWithService<InputType, ResultType>(data);

                // Only Leelcoil results carry ErrorCode; for other result types this check is
                // skipped.
                if ((result as IServiceResultData) != null)
                {
                    string errorCode = (result as IServiceResultData).ErrorCode;

                    if (!String.IsNullOrEmpty(errorCode))
                    {
                        // Unfortunately old design does not pass this information in exceptions,
                        // but only as IsValid = false, so we simply ignore it
                    }
                }

                return result;
            }
            catch (Exception)
            {
                return default(ResultType);
            }
        }
        /// <summary>
        /// Shared lock object; nothing in this code takes it.
        /// </summary>
        public static object SyncLock = new object();
    }
}
