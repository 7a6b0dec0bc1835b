using System.Diagnostics;
using System.Threading;

namespace NinjaCrash.Threading
{
    /// <summary>
    /// Static methods for misc thread-related tasks.
    /// </summary>
    public static class ThreadUtils
    {
        /// <summary>
        /// Sets the specified Xbox hardware thread to run on the current thread.
        /// The method has no effect on non-Xbox platforms.
        /// </summary>
        /// <param name="x360HardwareThread">One of the Xbox's hardware threads.</param>
        [Conditional("XBOX360")]
        public static void SetCurrentHardwareThread(X360HardwareThread x360HardwareThread)
        {
#if XBOX360
            Thread.CurrentThread.SetProcessorAffinity(new[] { (int)x360HardwareThread });
#endif
        }
    }
}
