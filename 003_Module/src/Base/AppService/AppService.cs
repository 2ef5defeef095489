/*
 * Builds an error record either from a server reply dictionary or by wrapping a transport-level
 * Error. Whichever source is not used keeps its default: null, or -1 for the status.
 */
using System.Collections;
using UnityEngine;

namespace Base.AppService
{
    public class AppService
    {
    }

    public class DalmeriaError
    {
        public Error httpError;
        public string message;
        public long serverStatus = -1;

        /// <summary>
        /// "status" wins over "code", and "msg" wins over "message". Each value is cast directly,
        /// so it must be stored as a boxed int or as a string, or the cast throws.
        /// </summary>
        public static DalmeriaError errorWithDictionary(IDictionary dict)
        {
            var error = new DalmeriaError();
            if (dict.Contains("status"))
            {
                error.serverStatus = (int)dict["status"];
            }else if (dict.Contains("code"))
            {
                error.serverStatus = (int)dict["code"];
            }
            if (dict.Contains("msg"))
            {
                error.message = (string)dict["msg"];
            }
            else if (dict.Contains("message"))
            {
                error.message = (string)dict["message"];
            }
            return error;
        }

        public static DalmeriaError errorWithNSError(Error error)
        {
            return new DalmeriaError { httpError = error };
        }
    }

    public class Error
    {
        public long _reserved;
        public int _code;
        public string _domain;
        public IDictionary _userInfo;
    }
}
