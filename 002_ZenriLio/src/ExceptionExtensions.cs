using System;
using System.Text;

namespace ZenriLio
{
    public static class ExceptionExtensions
    {
        public static string GetDetailedMessage( this Exception exception )
        {
            var messages = new StringBuilder();
            var currentException = exception; //capture the original exception

            while( currentException != null )
            {
                messages.AppendLine( currentException.Message ); //aggregate the message(s)
                currentException = currentException.InnerException; //move up the exception chain
            }
            return messages.ToString(); // returning all the exception info
        }
    }
}
