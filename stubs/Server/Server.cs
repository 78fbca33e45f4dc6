// Stand-in for the game's servers, written for this project from the calls the game makes: the
// song CDN (files from www/ beside the program) and the dreamlo leaderboard
// (/lb/CODE/add-pipe/NAME/SCORE/ID keeps the highest score per name, /lb/CODE/pipe/N answers
// name|score|id lines, best first, at most N). Listens on 127.0.0.1 only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

public class Server
{
    readonly HttpListener listener = new HttpListener();
    readonly string root;
    /// <summary>
    /// Scores live only in memory and are lost when the process exits, unlike dreamlo, which keeps
    /// them on its server.
    /// </summary>
    readonly Dictionary<string, KeyValuePair<int, string>> board = new Dictionary<string, KeyValuePair<int, string>>();

    public Server(int port, string root)
    {
        this.root = root;
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
    }

    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
        var server = new Server(port, Path.Combine(AppContext.BaseDirectory, "www"));
        server.Start();
        Console.WriteLine("Serving on http://127.0.0.1:" + port + "/ (Ctrl+C stops)");
        Thread.Sleep(Timeout.Infinite);
    }

    public void Start()
    {
        listener.Start();
        new Thread(() =>
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (HttpListenerException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                Handle(context);
            }
        }) { IsBackground = true }.Start();
    }

    public void Stop()
    {
        listener.Close();
    }

    void Handle(HttpListenerContext context)
    {
        string path = context.Request.Url.AbsolutePath;
        string[] parts = path.Split('/').Select(Uri.UnescapeDataString).ToArray();
        int status = 200;
        byte[] body;
        int at = Array.IndexOf(parts, "add-pipe");
        int pipe = Array.IndexOf(parts, "pipe");
        // The board code in parts[2] is never checked, so any code reaches the same board, unlike
        // dreamlo, which ties each board to its own private and public codes.
        if (parts.Length > 1 && parts[1] == "lb" && at > 0 && parts.Length > at + 3)
        {
            body = Encoding.UTF8.GetBytes(Add(parts[at + 1], parts[at + 2], parts[at + 3]));
        }
        else if (parts.Length > 1 && parts[1] == "lb" && pipe > 0 && parts.Length > pipe + 1)
        {
            body = Encoding.UTF8.GetBytes(List(parts[pipe + 1]));
        }
        else
        {
            string file = Path.GetFullPath(Path.Combine(root, path.TrimStart('/')));
            if (file.StartsWith(Path.GetFullPath(root)) && File.Exists(file))
            {
                body = File.ReadAllBytes(file);
            }
            else
            {
                status = 404;
                body = Encoding.UTF8.GetBytes("not found");
            }
        }
        Console.WriteLine(status + " " + path);
        context.Response.StatusCode = status;
        context.Response.ContentLength64 = body.Length;
        context.Response.OutputStream.Write(body, 0, body.Length);
        context.Response.Close();
    }

    string Add(string name, string score, string id)
    {
        int value;
        if (name.Length == 0 || !int.TryParse(score, out value))
        {
            return "ERROR";
        }
        lock (board)
        {
            if (!board.ContainsKey(name) || board[name].Key < value)
            {
                board[name] = new KeyValuePair<int, string>(value, id);
            }
        }
        return "OK";
    }

    string List(string count)
    {
        int n;
        int.TryParse(count, out n);
        var text = new StringBuilder();
        lock (board)
        {
            foreach (var row in board.OrderByDescending(r => r.Value.Key).Take(n))
            {
                text.Append(row.Key + "|" + row.Value.Key + "|" + row.Value.Value + "\n");
            }
        }
        return text.ToString();
    }
}
