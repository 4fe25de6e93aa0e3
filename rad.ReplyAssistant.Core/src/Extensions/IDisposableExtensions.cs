using System;

namespace rad.ReplyAssistant.Core.Extensions
{
    /// <summary>
    /// Holds the extensions to the IDisposable interface.
    /// </summary>
    public static class IDisposableExtensions
    {
        /// <summary>
        /// Disposes the object if it's not null.
        /// </summary>
        /// <param name="disposable">The object.</param>
        public static void DisposeIfNotNull(this IDisposable disposable)
        {
            // A null receiver does nothing rather than throwing, so optional fields can be
            // disposed without a check.
            if (disposable != null)
            {
                disposable.Dispose();
            }
        }
    }
}
