/*
 * Application exception that carries a string error code alongside its message. The code defaults
 * to "999999" and is read back through GetErrorCode. The parameterless constructor leaves the code
 * null.
 */
using System;

namespace Luck.Garvetra.API.Filters
{
    public class CustomValidException : ApplicationException
    {
        private string code;

        private Exception innerException;
        //本系统中的异常类
        public CustomValidException()
        {

        }

        public CustomValidException(string msg,string code="999999"):base(msg)
        {
            this.code = code;
        }

        public CustomValidException(string msg, Exception innerException, string code = "999999")
           : base(msg)
        {
            this.innerException = innerException;
            this.code = code;
        }

        public string GetErrorCode()
        {
            return this.code;
        }
    }
}
