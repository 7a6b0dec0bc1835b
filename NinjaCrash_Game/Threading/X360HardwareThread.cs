namespace NinjaCrash.Threading
{
    /// <summary>
    /// Defines hardware threads available on an Xbox 360 that can be used as hints
    /// for scheduling managed threads.
    /// </summary>
    public enum X360HardwareThread
    {
        /// <summary>
        /// Indicates the first hardware thread on core 2.
        /// </summary>
        Core2Thread0 = 4,

        /// <summary>
        /// Indicates the second hardware thread on core 0.
        /// </summary>
        Core0Thread1 = 1,

        /// <summary>
        /// Indicates the second hardware thread on core 1.
        /// </summary>
        Core1Thread1 = 3,

        /// <summary>
        /// Indicates the second hardware thread on core 2.
        /// </summary>
        Core2Thread1 = 5
    }
}
