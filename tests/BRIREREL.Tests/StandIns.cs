using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using BRIREREL.Server;
using Microsoft.AspNetCore.Builder;

namespace BRIREREL.Tests
{
    /// <summary>The outside stand-ins as the tests drive them: the natives' variables and the web server.</summary>
    internal static class StandIns
    {
        private static WebApplication sServer;

        [DllImport("libc", EntryPoint = "setenv")]
        private static extern int setenv(string name, string value, int overwrite);

        /// <summary>The robot itself changing a value (the robot stand-in's own side, not the bridge).</summary>
        [DllImport("unitybridge")]
        public static extern void StandInRobotSet(uint key, string json);

        /// <summary>The value the robot holds (null for none).</summary>
        [DllImport("unitybridge")]
        public static extern string StandInRobotGet(uint key);

        /// <summary>The robot itself changing a value, by the key's name.</summary>
        public static void StandInRobotSet(BRIRERELKeys key, string json)
        {
            StandInRobotSet(BRIRERELKeyHelper.GetKeyValueByKey(key), json);
        }

        /// <summary>The value the robot holds, by the key's name.</summary>
        public static string StandInRobotGet(BRIRERELKeys key)
        {
            return StandInRobotGet(BRIRERELKeyHelper.GetKeyValueByKey(key));
        }

        /// <summary>The text of the prompt the app shows, or null when none is open.</summary>
        public static string ShownPrompt()
        {
            return UnityEngine.StandIn.Host.Find("UIViewRoot/InfoShowLayer/ViewInfoShow/BackGround/ContentText")?.GetComponent<UnityEngine.UI.Text>().text;
        }

        [DllImport("libc", EntryPoint = "unsetenv")]
        private static extern int unsetenv(string name);

        /// <summary>Sets (null: unsets) a variable the C stand-ins read; a managed SetEnvironmentVariable does not reach them.</summary>
        public static void SetNativeVariable(string name, string value)
        {
            if (value == null) unsetenv(name); else setenv(name, value, 1);
            Environment.SetEnvironmentVariable(name, value);
        }

        /// <summary>Starts the web stand-in once, answering country DE, and sends the app's outside requests to it.</summary>
        public static string StartWebStandIn()
        {
            if (sServer == null)
                sServer = WebStandIn.Start("--urls", "http://127.0.0.1:0", "--Geoip:CountryCode=DE", "--Geoip:CountryName=Germany");
            Environment.SetEnvironmentVariable("BRIREREL_WEB_STANDIN", sServer.BaseUrl());
            return sServer.BaseUrl();
        }

        /// <summary>An account registered straight at the sign-in stand-in (a plain password); its login token.</summary>
        public static string Register(string email, string password)
        {
            using (var client = new System.Net.Http.HttpClient())
            {
                var form = new System.Net.Http.FormUrlEncodedContent(new System.Collections.Generic.Dictionary<string, string> { { "email", email }, { "password", password } });
                var reply = client.PostAsync(StartWebStandIn() + "/account-api.example/apis/apprest/v1/email_register_with_login", form).Result;
                return Newtonsoft.Json.Linq.JObject.Parse(reply.Content.ReadAsStringAsync().Result)["data"]["token"].ToString();
            }
        }

        /// <summary>A local address on which nothing answers.</summary>
        public static string UnansweredUrl()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return "http://127.0.0.1:" + port;
        }
    }
}
