// Stand-in for the alraria QR ordering server, which can't be had here: it listens on
// http://localhost:PORT/ and answers each request with one line naming the folder it runs in.
using System;
using System.Net;
using System.Text;

static class Program
{
    static void Main()
    {
        var http = new HttpListener();
        http.Prefixes.Add("http://localhost:" + Environment.GetEnvironmentVariable("PORT") + "/");
        http.Start();
        while (true)
        {
            var ctx = http.GetContext();
            byte[] body = Encoding.UTF8.GetBytes("alraria: " + AppDomain.CurrentDomain.BaseDirectory + "\n");
            ctx.Response.OutputStream.Write(body, 0, body.Length);
            ctx.Response.Close();
        }
    }
}
