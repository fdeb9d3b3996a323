/*
 * Keeps one running instance per application type. Run claims a named mutex. The first process
 * keeps it, listens on a named pipe of the same name and then runs the application. A later
 * process sends its arguments through the pipe and shuts down. Each received message brings the
 * main window forward and is broadcast as a NewAppInstanceLaunchedMessage, and application exit
 * stops the listener and releases the mutex.
 */
using System;
using System.IO.Pipes;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using LorsaRa.Common;
using CommunityToolkit.Mvvm.Messaging;

namespace LorsaRa.UI.WPF
{
    public class SingleInstanceApplicationHelper
    {
        public SingleInstanceApplicationHelper(Application application, string[] args)
        {
            ValidationHelper.ValidateNonNullArgument(application, "application");

            _application = application;
            _args = args;
        }

        public void Run()
        {
            Type applicationType = _application.GetType();
            // The mutex and the pipe share this name, built from the application type's full name
            // and type GUID.
            string pipeName = $"{applicationType.FullName}/{applicationType.GUID}";
            bool createdNew;
            _mutex = new Mutex(true, pipeName, out createdNew);

            if (!createdNew)
            {
                // createdNew is false when another process holds the mutex. The arguments are then
                // forwarded as one line joined with ';', so ["a.txt", "b.txt"] arrives as
                // "a.txt;b.txt".
                _mutex = null;

                try
                {
                    using(NamedPipeClientStream pipeStream = new NamedPipeClientStream(".", pipeName, PipeDirection.Out))
                    {
                        // Waits at most 5 seconds for the first instance's pipe. A timeout or
                        // write failure is ignored, and this instance shuts down anyway.
                        pipeStream.Connect((int)TimeSpan.FromSeconds(5).TotalMilliseconds);
                        using(StreamWriter sw = new StreamWriter(pipeStream))
                            sw.WriteLine(string.Join(";", _args));
                    }
                }
                catch
                {
                }

                _application.Shutdown();
                return;
            }

            _application.Exit += OnApplicationExit;
            // Listen returns at its first await, so the listening loop keeps going while
            // Application.Run blocks until exit.
            Listen(pipeName);

            _application.Run();
        }

        private void OnApplicationExit(object sender, ExitEventArgs e)
        {
            (sender as Application).Exit -= OnApplicationExit;
            _pipeTokenSource.Cancel();
            _mutex.Dispose();
        }

        private void BringApplicationToForeground()
        {
            var mainWindow = Application.Current.MainWindow;

            if (mainWindow == null)
                return;

            bool topmost = mainWindow.Topmost;

            if (mainWindow.WindowState == WindowState.Minimized)
                mainWindow.WindowState = WindowState.Normal;
            mainWindow.Activate();
            // Setting Topmost to true and then restoring the saved value raises the window above
            // others without keeping it always on top.
            mainWindow.Topmost = true;
            mainWindow.Topmost = topmost;
        }

        private async void Listen(string pipeName)
        {
            while (true)
            {
                // A new server stream is created for each incoming message. Cancellation from
                // OnApplicationExit ends the loop, while any other connection error starts a new
                // wait.
                using (NamedPipeServerStream pipeServer = new NamedPipeServerStream(pipeName, PipeDirection.In))
                {
                    using(StreamReader sr = new StreamReader(pipeServer))
                    {
                        try
                        {
                            await pipeServer.WaitForConnectionAsync(_pipeTokenSource.Token);
                        }
                        catch (OperationCanceledException)
                        {
                            break;
                        }
                        catch (Exception)
                        {
                            continue;
                        }
                        
                        string message = sr.ReadLine();
                        if (message == null)
                            continue;
                        string[] args = message.Split(';');

                        // BeginInvoke queues the window and messenger work on the application's
                        // dispatcher without making the loop wait for it.
                        _application.Dispatcher.BeginInvoke(() =>
                        {
                            BringApplicationToForeground();
                            WeakReferenceMessenger.Default.Send(new NewAppInstanceLaunchedMessage(args));
                        });
                    }
                }
            }
        }

        private Mutex _mutex;
        private Application _application;
        private CancellationTokenSource _pipeTokenSource = new CancellationTokenSource();
        private string[] _args;
    }
}
