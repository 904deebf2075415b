/*
 * Guards used by the analytics senders; each check writes a trace line before throwing, so a
 * rejected argument is still logged when the caller catches the exception.
 */
using Lanrora.Logger;
using System;

namespace Lanrora.BaseClassLibrary.SessionLaunchEvent
{
    public static class Validator
    {
        public static void ValidateObject(object inputValue, string inputName)
        {
            if (inputValue is null)
            {
                string message = $"Value of {inputName} is null.";
                Tracer.Launch.Trace(message);

                throw new ArgumentNullException(message);
            }
        }

        public static bool ValidateString(string inputValue, string inputName, bool suppressException = false)
        {
            // Null, empty and whitespace-only strings all fail; with suppressException set to
            // true, the caller gets false instead of an ArgumentException.
            if (string.IsNullOrWhiteSpace(inputValue))
            {
                string message = $"Value of {inputName} is {inputValue}.";
                Tracer.Launch.Trace(message);
                if (!suppressException)
                {
                    throw new ArgumentException(message);
                }
                return false;
            }
            return true;
        }
    }
}
