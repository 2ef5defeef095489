/*
 * Request and response types for the account HTTP calls that DalmeriaManager runs.
 * requestWithMethod builds a BRIRERELRequest from a method, URL and parameters, and
 * DalmeriaManager turns each reply body into a BRIRERELResponse. The response constructor reads
 * two naming schemes, code/message and status/msg, and mirrors each pair so either field gives the
 * value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using COMMON;
using BRIREREL;
using BRIREREL.Base.Service;

namespace Base.AppService {
    public class BRIRERELDalmeriaRequestObject {
        public BRIRERELRequest request = new BRIRERELRequest();
        public bool requireLogin = false;

        /// <summary>
        /// Uses a nested initializer on the default request instance, so headers and url stay null;
        /// DalmeriaManager skips null headers.
        /// </summary>
        public static BRIRERELDalmeriaRequestObject requestWithMethod(string method, string url, Dictionary<string,string> parma){
            return new BRIRERELDalmeriaRequestObject() {
                request = {
                    method = method,
                    URLString = url,
                    parameters = parma
                }
            };
        }

        public static BRIRERELDalmeriaRequestObject requestWithMethod(BRIRERELRequest request, DalmeriaError error){
            return new BRIRERELDalmeriaRequestObject() {
                request = request,
            };
        }

        public static BRIRERELDalmeriaRequestObject requestWithTokenAndMethod(string method, string url,IDictionary parma, DalmeriaError error){
            return null;
        }
    }

    public class BRIRERELRequest {
        public string method;
        public string URLString;
        /// <summary>
        /// DalmeriaManager only logs this field; the address actually requested is URLString.
        /// </summary>
        public BRIRERELServerURL url;
        public Dictionary<string, string> headers;
        public Dictionary<string, string> parameters;
    }

    public class BRIRERELResponse {
      
        public string message;
        public Dictionary<string,object> data;
        public string dataStr;
        /// <summary>
        /// -1 in code or status means the reply carried neither key.
        /// </summary>
        public int code = -1;
        public int status = -1;
        public string msg;
        /// <summary>
        /// Picks the code path whenever code is set, looking up text by number and falling back to
        /// the raw message. Because the constructor mirrors code into status, {"status":504} gives
        /// code 504 and the key "account_err_code_504". A code of 0 yields "sucess".
        /// </summary>
        public string ErrorMsg {
            get {
                if (code != -1) {
                    var codeToMsg = DalmeriaManager.ErrorCodeToMessage(code);
                    if (!string.IsNullOrEmpty(codeToMsg))   return codeToMsg;
                    return message;
                } else {
                    var statusToMsg = DalmeriaManager.ErrorCodeToMessage(status);
                    if (!string.IsNullOrEmpty(statusToMsg)) return statusToMsg;
                    return msg;
                }
            }
        }
        
        /// <param name="json">{"code":"xx","message":"","data":"","status":"xxx","message":""}</param>
        public BRIRERELResponse(string json) {
            if (string.IsNullOrEmpty(json)) return; 
            var parse = Base.TOOL.MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
            if (parse == null) return;
            object o;
            parse.TryGetValue("code",out o);
            if (o != null) {
                // int.Parse throws a FormatException on non-numeric text, so "500" works but "abc"
                // aborts the constructor.
                code = int.Parse(o.ToString());
                status = code;
            }
            o = null;
            parse.TryGetValue("message",out o);
            if (o != null) {
                message = o.ToString();
                msg = message;
            }
            o = null;
            parse.TryGetValue("data",out o);
            if (o != null) {
                try {
                    // The as cast never throws, so data that is a string or list leaves data null
                    // with only dataStr set. When there is no data key, data is the whole parsed
                    // object.
                    data = o as Dictionary<string, object>;
                    dataStr = o.ToString();
                } catch (Exception) {
                    dataStr = o.ToString();
                }
            } else {
                data = parse;
            }
            o = null;
            parse.TryGetValue("status",out o);
            if (o != null) {
                // Status is read after code, so when a reply has both, status overwrites code and
                // wins for both fields.
                status = int.Parse(o.ToString());
                code = status;
            }
            o = null;
            parse.TryGetValue("msg",out o);
            if (o != null) {
                // msg is read after message, so it likewise overwrites message when both are
                // present.
                msg = o.ToString();
                message = msg;
            }
        }
    }
}
