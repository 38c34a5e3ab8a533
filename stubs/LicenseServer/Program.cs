// Stand-in for the licence server: it prints every request and refuses each one with 403 Forbidden; it never accepts a code.
using System;
using System.IO;
using System.Net;

namespace LicenseServer
{
    internal static class Program
    {
        /// <summary>
        /// Listens on the address given, by default the one that ZenroTra's App.config names.
        /// </summary>
        private static void Main(string[] args)
        {
            string strPrefix = args.Length > 0 ? args[0] : "http://localhost:8765/";
            HttpListener objListener = new HttpListener();
            objListener.Prefixes.Add(strPrefix);
            objListener.Start();
            Console.WriteLine("Licence stand-in listening on " + strPrefix);
            while (true)
            {
                HttpListenerContext objContext = objListener.GetContext();
                using (StreamReader objReader = new StreamReader(objContext.Request.InputStream))
                    Console.WriteLine(objContext.Request.HttpMethod + " " + objContext.Request.Url.AbsolutePath + " " + objReader.ReadToEnd());
                objContext.Response.StatusCode = (int)HttpStatusCode.Forbidden;
                objContext.Response.Close();
            }
        }
    }
}
