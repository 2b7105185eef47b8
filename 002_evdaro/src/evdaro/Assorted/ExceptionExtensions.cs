using System;
using System.Text;

namespace evdaro.Assorted
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// Type and message of the exception and of each inner exception, one per line, then the
        /// stack trace of the outer one.
        /// </summary>
        public static string ToCombinedString(this Exception exception)
        {
            if (exception == null)
                return "";
            var sb = new StringBuilder();
            for (var e = exception; e != null; e = e.InnerException)
                sb.AppendLine(e.GetType().Name + ": " + e.Message);
            sb.Append(exception.StackTrace);
            return sb.ToString();
        }
    }
}
