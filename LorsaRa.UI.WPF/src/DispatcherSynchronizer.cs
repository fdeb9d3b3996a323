/*
 * Implements ISynchronizeInvoke on the WPF Dispatcher of the thread that constructs the instance,
 * so it must be created on that UI thread. Calls from other threads are queued as AsyncResult
 * objects, and one posted ProcessQueue pass drains them in order. Calls made on the owning thread
 * run at once. The _willProcessQueue flag, guarded by the queue lock, keeps at most one pass
 * pending.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using Factories = LorsaRa.Common.Factories;

namespace LorsaRa.UI.WPF
{
	public class DispatcherSynchronizer : ISynchronizeInvoke
	{
		/// <summary>
		/// True from the moment a pass is posted until ProcessQueue finds the queue empty.
		/// </summary>
		private bool _willProcessQueue;
		private Thread _mainThread;
		private Dispatcher _dispatcher;

		private Queue<AsyncResult> _toExecute = new Queue<AsyncResult>();

		public DispatcherSynchronizer()
		{
			_mainThread = Thread.CurrentThread;
			_dispatcher = Dispatcher.CurrentDispatcher;
		}

		public bool InvokeRequired
		{
			get { return !(_mainThread.ManagedThreadId == Thread.CurrentThread.ManagedThreadId); }
		}

		public IAsyncResult BeginInvoke(Delegate method, Object[] args)
		{
			var asyncResult = new AsyncResult(new ManualResetEvent(false), method, args);
			if (InvokeRequired)
			{
				lock (_toExecute)
				{
					_toExecute.Enqueue(asyncResult);
					// Example: a worker makes three calls before the dispatcher runs; the first
					// posts a pass and sets the flag, the other two only enqueue, and one pass
					// runs all three in order.
					if (!_willProcessQueue)
					{
						_dispatcher.BeginInvoke(
							new Action(
								delegate ()
								{
									ProcessQueue();
								}));
						_willProcessQueue = true;
					}
				}
			}
			else
			{
				// On the owning thread the call runs at once, ahead of anything still queued.
				asyncResult.Invoke();
				asyncResult.CompletedSynchronously = true;
			}
			return asyncResult;
		}

		class AsyncResult : IAsyncResult
		{
			private Delegate _method;
			private ManualResetEvent _asyncWaitHandle;
			private Object[] _args;

			public AsyncResult(ManualResetEvent asyncWaitHandle, Delegate method, Object[] args)
			{
				_asyncWaitHandle = asyncWaitHandle;
				_args = args;
				Method = method;
			}

			public bool IsCompleted { get; private set; }
			public WaitHandle AsyncWaitHandle { get { return _asyncWaitHandle; } }
			public Object AsyncState { get; set; }
			public bool CompletedSynchronously { get; set; }

			public Delegate Method { get; private set; }
			public void Invoke()
			{
				try
				{
					// The delegate's return value is kept in AsyncState, which EndInvoke returns.
					AsyncState = Method.DynamicInvoke(_args);
				}
				finally
				{
					// Completion is signalled even when the delegate throws, so a waiting
					// EndInvoke is released; it then returns null, because AsyncState was never
					// set.
					IsCompleted = true;
					_asyncWaitHandle.Set();
				}
			}
		}

		public Object EndInvoke(IAsyncResult result)
		{
			if (!result.IsCompleted)
			{
				// Blocks the caller until the dispatcher has run the item.
				result.AsyncWaitHandle.WaitOne();
			}
			return result.AsyncState;
		}

		public Object Invoke(Delegate method, Object[] args)
		{
			if (InvokeRequired)
			{
				var result = BeginInvoke(method, args);
				return EndInvoke(result);
			}
			else
			{
				return method.DynamicInvoke(args);
			}
		}

		public void Remove(Delegate method)
		{
			lock (_toExecute)
			{
				// Matches on method and target rather than on delegate identity, and removes only
				// the first match while the rest keep their order. The flag is left as it is, so
				// the pending pass simply finds fewer items.
				var item = _toExecute.FirstOrDefault(i => i.Method.Method == method.Method && i.Method.Target == method.Target);
				if (item != null)
				{
					if (_toExecute.Count == 1)
					{
						_toExecute.Clear();
					}
					else
					{
						var items = _toExecute.ToArray();
						_toExecute.Clear();
						for (int i = 0; i < items.Length; i++)
						{
							if (items[i] != item)
							{
								_toExecute.Enqueue(items[i]);
							}
						}
					}
				}
			}
		}

		public static void Register()
		{
			Factories.Helper.Register<ISynchronizeInvoke>(
				new Factories.DelegateFactory<ISynchronizeInvoke>(
					"ISynchronizeInvoke",
					() => new DispatcherSynchronizer(),
					null,
					1));
		}

		private void ProcessQueue()
		{
			if (Thread.CurrentThread != _mainThread)
			{
				throw new Exception("must be called from the same thread it was created on (created on thread id: " + _mainThread.ManagedThreadId + ", called from thread id: " + Thread.CurrentThread.ManagedThreadId);
			}

			AsyncResult item = null;
			while (true)
			{
				// The lock is held only to dequeue; the item runs outside it, so its code can
				// queue more calls without blocking.
				lock (_toExecute)
				{
					if (_toExecute.Count == 0)
					{
						_willProcessQueue = false;
						break;
					}
					item = _toExecute.Dequeue();
				}
				try
				{
					item.Invoke();
				}
				catch
				{
					// The flag is still set; post another pass so the remaining items run and it is reset.
					_dispatcher.BeginInvoke(new Action(ProcessQueue));
					throw;
				}
			}
		}
	}
}
