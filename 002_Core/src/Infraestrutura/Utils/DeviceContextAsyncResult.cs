/*
 * Runs a delegate on the main thread through IDeviceContext.RunOnMainThread and exposes the
 * outcome as an IAsyncResult. The work is queued from the constructor, so the result starts
 * pending. When the delegate ends, its return value or exception is stored first, then the
 * completed flag is set and the handle signalled. Anyone released by AsyncWaitHandle therefore
 * already sees ReturnValue or ExceptionThrown.
 */
using System;
using System.Threading;

namespace Core.Infraestrutura.Utils
{
    public class DeviceContextAsyncResult : IAsyncResult
    {
        IDeviceContext _context;
        int _completed = 0;

        ManualResetEvent _handle;

        object _return = null;
        Exception _exception = null;

        public DeviceContextAsyncResult(IDeviceContext context, Delegate method, object[] args)
        {
            _context = context;
            _handle = new ManualResetEvent(false);

            RunMainThreadAsync(method, args);
        }

        public object AsyncState => this;

        public WaitHandle AsyncWaitHandle => _handle;

        public bool CompletedSynchronously => false;

        public bool IsCompleted => _completed == 1;

        public Exception ExceptionThrown => _exception;

        public object ReturnValue => _return;

        void RunMainThreadAsync(Delegate method, object[] args)
        {
            _context.RunOnMainThread(() =>
            {
                try
                {
                    // DynamicInvoke wraps exceptions from the target in TargetInvocationException,
                    // so ExceptionThrown holds that wrapper.
                    var returnResult = method.DynamicInvoke(args);
                    Interlocked.Exchange(ref _return, returnResult);
                }
                catch (Exception ex)
                {
                    Interlocked.Exchange(ref _exception, ex);
                }

                Interlocked.Exchange(ref _completed, 1);
                _handle.Set();
            });
        }
    }
}
