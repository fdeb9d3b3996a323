/*
 * Sends a computation request to a separate service process over named pipes and returns its
 * deserialized reply. Results are cached, and the service process is restarted after failed
 * attempts. ProcessWithService serializes callers with a lock, checks the cache, then runs
 * DoProcessWithService on a task bounded by ServiceTimeout. DoProcessWithService acts as pipe
 * server on the request pipe, writes the computation type and then the input with protobuf-net,
 * and closes that pipe. It then connects as client to the reply pipe and reads the result.
 */
using System;
using System.IO.Pipes;
using System.Threading.Tasks;
using ProtoBuf;
using AlvoNor.Service.Common;
using System.Threading;
using LorsaRa.Common;

namespace AlvoNor.Core.WPF
{
    public class ServiceConnector : IServiceConnector
    {
        /// <summary>
        /// Milliseconds; used for task waits, connection waits and cancellation.
        /// </summary>
        public const int ServiceTimeout = 15000;

        private IProcessService _processService;
        private object _lock = new object();
        public ServiceConnector(IProcessService processService)
        {
            _processService = processService;
        }

        public ResultType ProcessWithService<InputType, ResultType>(InputType inputData) where InputType : IServiceInputData where ResultType : new()
        {
            // The lock lets only one exchange use the fixed pipe names at a time, and keeps the
            // cache check and store in step with it.
            lock (this._lock)
            {

                // A cache hit returns without contacting the service.
                if (ServiceCache.GetCachedValue<ResultType>(inputData, out ResultType cachedResult))
                {
                    return cachedResult;
                }

                // Two attempts in total, with StartProcess called after each failure, including
                // the last one. Example: 2 fails, StartProcess, count 1; fails again,
                // StartProcess, count 0; the loop ends and the exception is thrown.
                int retryCount = 2;
                while (retryCount > 0)
                {
                    try
                    {
                        // Runs on a task so the whole exchange can be bounded by ServiceTimeout.
                        // The connection wait inside the task is bounded as well; after a timeout
                        // the task is waited for, so it releases the pipe before the next attempt
                        // creates it again.
                        Task<ResultType> task = new(i_ => DoProcessWithService<InputType, ResultType>((InputType)i_), inputData);
                        task.Start();
                        if (!task.Wait(ServiceTimeout))
                        {
                            // The continuation completes whether the task succeeds or faults, so
                            // this extra wait never throws. A single attempt can therefore take up
                            // to twice ServiceTimeout.
                            task.ContinueWith(t_ => { }).Wait(ServiceTimeout);
                        }

                        // A task that finished during the extra wait is still accepted and cached.
                        // If the task faulted within the first wait, Wait throws an
                        // AggregateException, which is logged below.
                        if (task.IsCompleted == true && task.IsFaulted == false)
                        {
                            ServiceCache.CacheValue(inputData, task.Result);
                            return task.Result;
                        }
                    }
                    catch (Exception ex)
                    {
                        ApplicationLog.Instance.AddException(ex);
                    }

                    if (retryCount-- > 0)
                    {
                        _processService.StartProcess();
                    }
                }
            }
            throw new Exception("Failed to process data using service.");
        }

        private async Task<ResultType> ProcessWithServiceAsync<InputType, ResultType>(InputType data) where InputType : IServiceInputData
        {
            // Up to three attempts, each with its own token that cancels both pipe waits after
            // ServiceTimeout.
            for (int i = 0; i < 3; i++)
            {
                CancellationTokenSource? ct = null;
                try
                {
                    ct = new CancellationTokenSource();
                    ct.CancelAfter(ServiceTimeout);

                    using (NamedPipeServerStream ventiCADToServicePipe = new NamedPipeServerStream("VentiCADToService", PipeDirection.Out))
                    {
                        await ventiCADToServicePipe.WaitForConnectionAsync(ct.Token);
                        Serializer.Serialize(ventiCADToServicePipe, new ComputationType(data.ComputationType));
                        Serializer.Serialize(ventiCADToServicePipe, data);
                    }

                    using (NamedPipeClientStream servicetoVentiCAD = new NamedPipeClientStream(".", "ServiceToVentiCAD", PipeDirection.In))
                    {
                        await servicetoVentiCAD.ConnectAsync(ct.Token);
                        return Serializer.Deserialize<ResultType>(servicetoVentiCAD);
                    }

                }
                catch (Exception ex)
                {
                    ApplicationLog.Instance.AddException(ex);
                }
                finally
                {
                    ct!.Dispose();
                }
                _processService.StartProcess();
                ct = null;
            }
            throw new Exception("Failed to process data using service.");
        }

        private ResultType DoProcessWithService<InputType, ResultType>(InputType data) where InputType : IServiceInputData
        {

            using (NamedPipeServerStream ventiCADToServicePipe = new NamedPipeServerStream("VentiCADToService", PipeDirection.Out, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous))
            using (CancellationTokenSource connectTimeout = new CancellationTokenSource(ServiceTimeout))
            {
                // Blocks the worker task until the service connects or the token cancels, which
                // throws and fails the attempt.
                ventiCADToServicePipe.WaitForConnectionAsync(connectTimeout.Token).GetAwaiter().GetResult();
                // The computation type is written before the input data, and the request pipe is
                // disposed before the reply pipe is opened.
                Serializer.Serialize(ventiCADToServicePipe, new ComputationType(data.ComputationType));
                Serializer.Serialize(ventiCADToServicePipe, data);
            }

            using (NamedPipeClientStream servicetoVentiCAD = new NamedPipeClientStream(".", "ServiceToVentiCAD", PipeDirection.In))
            {
                // Waits at most ServiceTimeout for the reply pipe. The connection wait above is
                // bounded by its own ServiceTimeout.
                servicetoVentiCAD.Connect(ServiceTimeout);
                return Serializer.Deserialize<ResultType>(servicetoVentiCAD);
            }
        }
    }
}
