namespace Belrezo.Licensing.Objects
{
    /// <summary>
    /// The answer of a licensing call.
    /// </summary>
    public class LicenseResult
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LicenseResult"/> class.
        /// </summary>
        /// <param name="isValid">Whether the call succeeded.</param>
        /// <param name="message">The message for the host.</param>
        public LicenseResult(bool isValid, string message)
        {
            IsValid = isValid;
            Message = message;
        }

        /// <summary>
        /// Gets whether the call succeeded.
        /// </summary>
        public bool IsValid { get; private set; }

        /// <summary>
        /// Gets the message for the host.
        /// </summary>
        public string Message { get; private set; }
    }
}
