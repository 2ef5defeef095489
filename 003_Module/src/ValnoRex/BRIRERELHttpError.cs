using UnityEngine;

namespace ValnoRex {
    /// <summary>
    /// None (0) means the request succeeded. Unknown is the last value, 5.
    /// </summary>
    public enum BRIRERELHttpError
    {
        None = 0,               //无错误 
        NetworkError,           //网络异常
        HttpError,              //http错误
        ServerError,            //服务器错误 error.data.code
        RequestCanceled,        //请求被取消
        Unknown,                //未知错误
    }
}
