using System;

namespace SavapiNET
{
    /// <summary>
    /// Savapi exception returns <see cref="Status"/> as error code when functions with multiple return values are used.
    /// </summary>
    public class SavapiException : Exception
    {
        /// <summary>
        /// Message is overridden to return this field. base.Message is never set.
        /// </summary>
        private string message;

        /// <summary>
        /// Initializes a new instance of the <see cref="SavapiException"/> class.
        /// </summary>
        /// <param name="status">Status is considered as an error message.</param>
        public SavapiException(Status status)
        {
            Code = status;
            this.message = "Status: " + status.ToString();
        }

        public SavapiException(string message, Status status)
        {
            Code = status;
            // No separator is inserted, so "Failed" with Busy produces "FailedStatus: Busy".
            this.message = message + "Status: " + status.ToString();
        }

        /// <summary>
        /// Gets a message that describes the current exception.
        /// </summary>
        /// <value>
        /// Message will contain the Status name.
        /// </value>
        public override string Message
        {
            get { return message; }
        }

        /// <summary>
        /// Available only when multiple <see cref="Status"/> return codes are possible.
        /// </summary>
        public Status Code { get; set; }
    }
}
