/*
 * Carries an integer error code with the message and an optional inner exception; the
 * parameterless constructor leaves ErrorCode at its default of 0.
 */
using System;

namespace Lanrora.BaseClassLibrary.CustomException
{
    public class CCMErrorException : Exception
    {
        /// <summary>
        /// Read-only after construction and set only by the two message constructors.
        /// </summary>
        public int ErrorCode { get; }

        public CCMErrorException() { }

        public CCMErrorException(string message, int errorCode) : base(message)
        {
            ErrorCode = errorCode;
        }

        public CCMErrorException(string message, int errorCode, Exception innerException) : base(message, innerException)
        {
            ErrorCode = errorCode;
        }
    }

}
