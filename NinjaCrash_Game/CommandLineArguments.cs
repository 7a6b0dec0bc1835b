using System;
using System.Collections.Generic;
using System.Globalization;

namespace NinjaCrash
{
    /// <summary>
    /// Facilitates querying of command line arguments passed to this application
    /// from the command line.
    /// </summary>
    public sealed class CommandLineArguments
    {
        /// <summary>
        /// The prefix used to declare a named command line argument.
        /// </summary>
        private const string ArgumentNamePrefix = "-";

        /// <summary>
        /// Parsing state, used only while the constructor runs and set to null at its end.
        /// </summary>
        private string _currentArgName;
        private List<string> _currentArgValues;

        /// <summary>
        /// Keyed by the name without the prefix, using the default case-sensitive string
        /// comparison. A name given with no values maps to an empty array.
        /// </summary>
        private readonly Dictionary<string, string[]> _argMap = new Dictionary<string, string[]>();

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="NinjaCrash.CommandLineArguments"/> class,
        /// reading the command line arguments from the given array.
        /// </summary>
        public CommandLineArguments(string[] args)
        {
            // With no arguments the map stays empty, so every getter returns false or its default.
            if (args.Length > 0)
            {
                _currentArgValues = new List<string>();

                // Ensure the first element is an argument name
                if (!args[0].StartsWith(ArgumentNamePrefix))
                {
                    string message = string.Format("First parameter is not an argument name. Argument names must be prefixed by '{0}'.", ArgumentNamePrefix);
                    throw new CommandLineArgumentsException(message);
                }

                string argName = args[0].Substring(ArgumentNamePrefix.Length);
                StartNewValuesList(argName);

                // Example: "-speed -1.5 -fullscreen" yields speed = ["-1.5"] and fullscreen with
                // no values, because "-1.5" parses as a number.
                for (int i = 1; i < args.Length; i++)
                {
                    string arg = args[i];
                    float number;

                    // A negative number is a value, not an argument name
                    if (arg.StartsWith(ArgumentNamePrefix)
                        && !float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                    {
                        // 'arg' is a name of an argument
                        // We've finished all arguments for the previous value
                        CommitCurrentValuesList();
                        argName = arg.Substring(ArgumentNamePrefix.Length);
                        // Now, reset the values list and set a new current argument name
                        StartNewValuesList(argName);
                    }
                    else
                    {
                        // 'arg' is a value of an argument
                        // Append the argument to the current list of values
                        _currentArgValues.Add(arg);
                    }
                }
                // Commit the last value
                CommitCurrentValuesList();

                _currentArgName = null;
                _currentArgValues = null;
            }
        }

        private void StartNewValuesList(string argName)
        {
            if (argName.Length == 0)
            {
                string message = string.Format("'{0}' must be followed by an argument name.", ArgumentNamePrefix);
                throw new CommandLineArgumentsException(message);
            }
            // Without this check, the later Dictionary.Add in CommitCurrentValuesList would throw
            // ArgumentException instead of this message.
            if (_argMap.ContainsKey(argName))
            {
                string message = string.Format("Argument \"{0}\" is provided more than once.", argName);
                throw new CommandLineArgumentsException(message);
            }
            _currentArgName = argName;
            // One list is reused for every name. CommitCurrentValuesList copies it with ToArray,
            // so clearing it does not alter values already stored.
            _currentArgValues.Clear();
        }

        private void CommitCurrentValuesList()
        {
            string[] argValues = _currentArgValues.ToArray();
            _argMap.Add(_currentArgName, argValues);
        }
        #endregion Constructors

        #region Argument Access
        /// <summary>
        /// Determines whether the command line arguments contain an argument with the specified name.
        /// </summary>
        /// <param name="argumentName">The name of the argument.</param>
        /// <returns>``true`` if the argument was specified in the command line arguments, otherwise ``false``.</returns>
        public bool GetBoolean(string argumentName)
        {
            string[] arguments = null;
            bool valueExists = _argMap.TryGetValue(argumentName, out arguments);

            if (valueExists)
            {
                // Presence alone means true. Any attached value is rejected rather than read, so
                // "-fullscreen false" throws.
                if (arguments.Length > 0)
                {
                    string message = string.Format("\"{0}\" is a boolean argument and should not be followed by any values. If the argument name is present the value is 'true', otherwise it is 'false'.", argumentName);
                    throw new CommandLineArgumentsException(message);
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Gets the argument with the specified name typed as a string.
        /// </summary>
        /// <param name="argumentName">The name of the argument.</param>
        /// <returns>The argument with the specified name.</returns>
        private string GetString(string argumentName)
        {
            string[] arguments = null;
            bool valueExists = _argMap.TryGetValue(argumentName, out arguments);

            if (valueExists)
            {
                // Zero values and several values both throw; only a missing name yields null.
                if (arguments.Length != 1)
                {
                    string message = string.Format("\"{0}\" should have exactly one value.", argumentName);
                    throw new CommandLineArgumentsException(message);
                }
                return arguments[0];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the argument with the specified name typed as a string, defaulting to a given value.
        /// </summary>
        /// <param name="argumentName">The name of the argument.</param>
        /// <param name="defaultIfNotSet">The default if the argument is not set.</param>
        /// <returns>The argument with the specified name.</returns>
        public string GetString(string argumentName, string defaultIfNotSet)
        {
            // Null here only means the name is absent, so the default never replaces a supplied
            // value.
            return GetString(argumentName) ?? defaultIfNotSet;
        }

        /// <summary>
        /// Gets the argument with the specified name typed as an Int32.
        /// </summary>
        /// <param name="argumentName">The name of the argument.</param>
        /// <param name="defaultIfNotSet">The default if the argument is not set.</param>
        /// <returns>The argument with the specified name.</returns>
        public int GetInt32(string argumentName, int defaultIfNotSet)
        {
            string value = GetString(argumentName);
            if (value != null)
            {
                int valueAsInt32;
                try
                {
                    // Parsed with the current culture, unlike GetSingle.
                    valueAsInt32 = Convert.ToInt32(value);
                }
                catch (FormatException)
                {
                    string message = string.Format("\"{0}\" given for argument \"{1}\" is not a valid integer.", value, argumentName);
                    throw new CommandLineArgumentsException(message);
                }
                return valueAsInt32;
            }
            else
            {
                return defaultIfNotSet;
            }
        }

        /// <summary>
        /// Gets the argument with the specified name typed as a Single.
        /// </summary>
        /// <param name="argumentName">The name of the argument.</param>
        /// <param name="defaultIfNotSet">The default if the argument is not set.</param>
        /// <returns>The argument with the specified name.</returns>
        public float GetSingle(string argumentName, float defaultIfNotSet)
        {
            string value = GetString(argumentName);
            if (value != null)
            {
                float valueAsSingle;
                try
                {
                    // The invariant culture matches the TryParse in the constructor, so "1.5" is
                    // read the same on every locale.
                    valueAsSingle = Convert.ToSingle(value, CultureInfo.InvariantCulture);
                }
                catch (FormatException)
                {
                    string message = string.Format("\"{0}\" given for argument \"{1}\" is not a valid floating-point number.", value, argumentName);
                    throw new CommandLineArgumentsException(message);
                }
                return valueAsSingle;
            }
            else
            {
                return defaultIfNotSet;
            }
        }
        #endregion Argument Access
    }
}
