// Stand-in for the licence server: a tiny HTTP listener on 127.0.0.1 that refuses every activation
// and validation. Usage: LicenseServer <port>
using System;
using System.Net;
using System.Text;

static class Program
{
    static void Main(string[] args)
    {
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + (args.Length > 0 ? args[0] : "8731") + "/");
        listener.Start();
        Console.WriteLine("licence server stand-in listening on " + string.Join(" ", listener.Prefixes));
        Console.Out.Flush();
        while (true)
        {
            HttpListenerContext c = listener.GetContext();
            Console.WriteLine("refused: " + c.Request.Url.AbsolutePath);
            Console.Out.Flush();
            byte[] answer = Encoding.ASCII.GetBytes("REFUSED\n");
            c.Response.StatusCode = 403;
            c.Response.OutputStream.Write(answer, 0, answer.Length);
            c.Response.Close();
        }
    }
}
