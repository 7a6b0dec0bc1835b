using System;
namespace NinjaCrash
{
    /// <summary>
    /// The exception that is thrown when there is a problem with command line arguments.
    /// </summary>
    public sealed class CommandLineArgumentsException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NinjaCrash.CommandLineArgumentsException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public CommandLineArgumentsException(string message) : base(message) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="NinjaCrash.CommandLineArgumentsException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="inner">The exception that is the cause of the current exception. If the ``innerException`` parameter is not a null reference, the current exception is raised in a catch block that handles the inner exception.</param>
        public CommandLineArgumentsException(string message, Exception inner) : base(message, inner) { }
    }
}
