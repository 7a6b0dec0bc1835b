// Stand-in for the asynchronous calls of XNA Storage and GamerServices: here each one finishes at once.
using System;
using System.Threading;

namespace Microsoft.Xna.Framework.Storage
{
    internal sealed class CompletedAsyncResult : IAsyncResult
    {
        private readonly ManualResetEvent _waitHandle = new ManualResetEvent(true);

        private CompletedAsyncResult(object result, object state)
        {
            Result = result;
            AsyncState = state;
        }

        public object Result { get; private set; }
        public object AsyncState { get; private set; }
        public WaitHandle AsyncWaitHandle { get { return _waitHandle; } }
        public bool CompletedSynchronously { get { return true; } }
        public bool IsCompleted { get { return true; } }

        public static IAsyncResult Complete(object result, AsyncCallback callback, object state)
        {
            CompletedAsyncResult asyncResult = new CompletedAsyncResult(result, state);
            if (callback != null)
                callback(asyncResult);
            return asyncResult;
        }
    }
}
