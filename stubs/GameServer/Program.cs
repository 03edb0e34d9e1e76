// Stands in for the game's server: answers the game's requests on 127.0.0.1 only.
using System;
using System.Net;
using System.Threading;

namespace GameServer
{
    /// <summary>
    /// GameServer [port] [data folder]. The port defaults to 18080; with a data folder the stored
    /// accounts, records and orders are kept in its state.json from run to run, else in memory,
    /// and the operator's catalog is its catalog.json (see Store).
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            Start(args.Length > 0 ? int.Parse(args[0]) : 18080, args.Length > 1 ? args[1] : null);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Listens at once and answers on a background thread until the listener is stopped, so a
        /// test can run the server in its own process.
        /// </summary>
        public static HttpListener Start(int port, string dataFolder)
        {
            Store store = Store.Load(dataFolder);
            Api api = new Api(store);
            HttpListener listener = new HttpListener();
            string url = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(url);
            listener.Start();
            Console.WriteLine("GameServer listening on " + url + " (HttpURLHead " + url + "xyyApp/?)");
            Thread thread = new Thread(() => Serve(listener, api, store));
            thread.IsBackground = true;
            thread.Start();
            return listener;
        }

        /// <summary>One request at a time: the game sends at most two at once and each answer is quick.</summary>
        private static void Serve(HttpListener listener, Api api, Store store)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    // Stop or Close ends the wait with an exception: the server is done.
                    return;
                }
                try
                {
                    ApiRequest request = ApiRequest.Read(context.Request);
                    ApiReply reply = api.Handle(request);
                    Console.WriteLine(context.Request.HttpMethod + " " + request.Name + " -> " + reply.Summary);
                    context.Response.StatusCode = reply.Status;
                    context.Response.ContentType = reply.ContentType;
                    context.Response.ContentLength64 = reply.Body.Length;
                    context.Response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
                    store.Save();
                }
                catch (Exception e)
                {
                    Console.WriteLine("error " + context.Request.RawUrl + ": " + e);
                    context.Response.StatusCode = 500;
                }
                context.Response.Close();
            }
        }
    }
}
