// Stand-in for two servers this machine can't reach: the EU VIES checkVat SOAP service (Vies.cs) and
// the external e-invoicing web API that JalnoRo.External's InvoiceHelper calls (InvoiceApi.cs). Both
// listen on one HttpListener prefix on 127.0.0.1.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace StandIn
{
    public static class Program
    {
        /// <summary>
        /// StandIn.exe http://127.0.0.1:PORT/ token [registerFile]: serves /vies and /Api/External/ until
        /// the process is ended.
        /// </summary>
        public static void Main(string[] args)
        {
            Start(args[0], args[1], args.Length > 2 ? args[2] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "vies-register.txt"));
            Console.WriteLine("Stand-in servers listening on " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        public static HttpListener Start(string prefix, string token, string registerFile)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            var vies = new Vies(registerFile);
            var api = new InvoiceApi(token);
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); }
                    catch (HttpListenerException) { return; }
                    catch (ObjectDisposedException) { return; }
                    string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                    string path = context.Request.Url.AbsolutePath;
                    string answer, contentType = "application/json; charset=utf-8";
                    try
                    {
                        if (path.EndsWith("/vies"))
                        {
                            answer = vies.Answer(body);
                            contentType = "text/xml; charset=utf-8";
                        }
                        else
                        {
                            answer = api.Answer(path.Substring(path.LastIndexOf('/') + 1), context.Request.Headers["token"], body);
                        }
                    }
                    catch (Exception ex)
                    {
                        context.Response.StatusCode = 500;
                        answer = ex.Message;
                    }
                    byte[] bytes = Encoding.UTF8.GetBytes(answer);
                    context.Response.ContentType = contentType;
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            }) { IsBackground = true }.Start();
            return listener;
        }
    }
}
