/*
 * Generic server reply holding a success flag, a reason text and typed content, plus an exception
 * that carries such a reason next to its message.
 */
using System;
using System.Runtime.Serialization;

namespace BririTro.Models
{
	public class ServerResponse<TResponse> : IServerResponseError
    {
        public bool Success { get; set; }
        public string Reason { get; set; }

        public TResponse Content { get; set; }
    }

    /// <summary>
    /// Reason is set only by the two constructors that take it; the parameterless and serialization
    /// constructors leave it null.
    /// </summary>
    [Serializable]
    public class ServerResponseErrorException : Exception
    {
        #region Properties

        public string Reason { get; private set; }

        #endregion
        #region Constructors
        public ServerResponseErrorException()
        {
        }

        public ServerResponseErrorException(string message, string reason)
            : base(message)
        {
            Reason = reason;
        }

        public ServerResponseErrorException(string message, string reason, Exception inner)
            : base(message, inner)
        {
            Reason = reason;
        }

        protected ServerResponseErrorException(
                SerializationInfo info,
                StreamingContext context) : base(info, context)
        {
        }
        #endregion
    }
}
