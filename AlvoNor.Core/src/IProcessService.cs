/*
 * Declares a start and a stop operation, with no arguments or results.
 */
namespace AlvoNor.Core
{
    public interface IProcessService
    {
        void StartProcess();

        void StopProcess();
    }
}
