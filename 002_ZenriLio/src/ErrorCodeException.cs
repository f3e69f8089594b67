/*
 * Maps ErrorCode values to and from the text form ERROR:<number><EOF>. The exception uses that
 * text as its message and keeps the code plus optional details, and ErrorCodeParser reads the text
 * back. For example, code 5 becomes ERROR:5<EOF>. Parsing that text strips the suffix, matches the
 * prefix case-insensitively and yields 5.
 */
namespace ZenriLio
{
    [System.Serializable]
    public class ErrorCodeException : System.Exception
    {
        private ErrorCode code_;
        private string details_;

        public ErrorCodeException(ErrorCode code)
            : base(ErrorCodeExtension.ToErrorString(code))
        {
            code_ = code;
        }
        public ErrorCodeException( ErrorCode code, string details )
            : base( ErrorCodeExtension.ToErrorString( code ) )
        {
            code_ = code;
            details_ = details;
        }


        public ErrorCode Code
        {
            get { return code_; }
        }

        public string Details
        {
            get { return details_; }

        }
    }

    public static class ErrorCodeExtension
    {
        public static string ToErrorString( this ErrorCode errorCode )
        {
            return string.Format( "ERROR:{0}<EOF>" , (int)errorCode );
        }
    }

    public static class ErrorCodeParser
    {
        /// <summary>
        /// Returns OK for ok, for any text without the error: prefix and for a non-integer number.
        /// A null string throws. Any integer is cast, even if no enum member has that value.
        /// </summary>
        public static ErrorCode FromString( string s )
        {
            if( s.ToLower().EndsWith( "<eof>" ) )
            {
                s = s.Substring( 0 , s.Length - "<eof>".Length );
            }
            if( s.ToLower() == "ok" )
            {
                return ErrorCode.OK;
            }
            if( !s.ToLower().StartsWith( "error:" ) )
            {
                return ErrorCode.OK;
            }
            int code;
            if( !int.TryParse( s.Substring( "error:".Length ) , out code ) )
            {
                return ErrorCode.OK;
            }

            return (ErrorCode)code;
        }
    }
}
