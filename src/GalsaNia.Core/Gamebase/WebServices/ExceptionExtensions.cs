using System;

namespace GalsaNia.Core.Gamebase.WebServices
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// The exception's type, message and stack trace, with those of its inner exceptions, as one text.
        /// </summary>
        public static string GetFormatted(this Exception exception)
        {
            var text = exception.GetType().Name + ": " + exception.Message + "\n" + exception.StackTrace;
            if (exception.InnerException != null)
            {
                text += "\n---> " + exception.InnerException.GetFormatted();
            }
            return text;
        }
    }
}
