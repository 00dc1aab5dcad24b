// Stand-in for the content server (api.arserver.example), not the server: it serves a data folder, its themes.json
// (a JSON list of themes) and its image files. It also answers requests sent to it as an HTTP proxy,
// so runs keep the code's URL and set http_proxy=http://127.0.0.1:PORT.
// Usage: dotnet run --project stubs/ArServer -- DATA_FOLDER PORT
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using LitJson;

public static class ArServer
{
    public static void Main(string[] args)
    {
        Serve(args[0], int.Parse(args[1]));
        Console.WriteLine("serving " + args[0] + " on port " + args[1]);
        Thread.Sleep(Timeout.Infinite);
    }

    public static HttpListener Serve(string folder, int port)
    {
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://+:" + port + "/");
        listener.Start();
        Task.Run(() =>
        {
            while (listener.IsListening)
                Answer(folder, listener.GetContext());
        });
        return listener;
    }

    // POST /ar/album/many answers the themes whose codes were sent (codes=c1|c2|); any other path, the file or 404.
    static void Answer(string folder, HttpListenerContext context)
    {
        string path = context.Request.Url.AbsolutePath;
        string file = Path.Combine(folder, path.TrimStart('/'));
        byte[] body = new byte[0];
        if (context.Request.HttpMethod == "POST" && path == "/ar/album/many")
        {
            string[] codes = HttpUtility.ParseQueryString(new StreamReader(context.Request.InputStream).ReadToEnd())["codes"].Split('|');
            JsonData content = new JsonData();
            content.SetJsonType(JsonType.Array);
            foreach (JsonData theme in (IList)JsonMapper.ToObject(File.ReadAllText(Path.Combine(folder, "themes.json"))))
                if (codes.Contains((string)theme["code"]))
                    content.Add(theme);
            JsonData back = new JsonData();
            back["code"] = 200;
            back["msg"] = "ok";
            back["content"] = content;
            body = Encoding.UTF8.GetBytes(back.ToJson());
        }
        else if (File.Exists(file))
            body = File.ReadAllBytes(file);
        else
            context.Response.StatusCode = 404;
        context.Response.OutputStream.Write(body);
        context.Response.Close();
    }
}
