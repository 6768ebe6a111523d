/*
 * Carries an optional numeric code and message alongside the standard exception message.
 * Constructors that take a code build the base message as code, colon, message; for example, 500
 * and "api connect host err" give "500:api connect host err".
 */
using System;

namespace Com.Fenrofen.OpenApi
{
    public class FenrofenApiException : Exception
    {
        private static long serialVersionUID = 1982151499949623380L;

        /// <summary>
        /// errCode stays 0 for constructors without a code, and errMsg stays null for the
        /// parameterless constructor.
        /// </summary>
        private int errCode;
        private string errMsg;

        public FenrofenApiException()
        {

        }

        public FenrofenApiException(string message) : base(message)
        {
            this.errMsg = message;
        }

        public FenrofenApiException(int errCode, string errMsg) : base(errCode + ":" + errMsg)
        {
            this.errCode = errCode;
            this.errMsg = errMsg;
        }

        public FenrofenApiException(string message, Exception e) : base(message, e)
        {
            this.errMsg = message;
        }

        public FenrofenApiException(int errCode, string errMsg, Exception e) : base(errCode + ":" + errMsg, e)
        {
            this.errCode = errCode;
            this.errMsg = errMsg;
        }

        public int GetErrCode()
        {
            return errCode;
        }

        public string GetErrMsg()
        {
            return errMsg;
        }
    }
}
