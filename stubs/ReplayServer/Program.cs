// Stand-in for the game's replay server (Game1.ServerUrl): keeps the replays posted to
// /Challenge{N}/AddReplay/ while it runs and hands them out, one per GET, from /Challenge{N}/GetReplay/.
// Start: dotnet run --project stubs/ReplayServer -- 8081   (listens on http://127.0.0.1:8081/)
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;

namespace ReplayServer
{
    class Program
    {
        /// <summary>
        /// Replays kept per challenge number.
        /// </summary>
        static Dictionary<int, List<byte[]>> Replays = new Dictionary<int, List<byte[]>>();

        /// <summary>
        /// Index of the next replay GetReplay hands out per challenge, so each GET gives another.
        /// </summary>
        static Dictionary<int, int> NextReplay = new Dictionary<int, int>();

        static void Main(string[] _Args)
        {
            string Port = _Args.Length > 0 ? _Args[0] : "8081";

            HttpListener Listener = new HttpListener();
            Listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
            Listener.Start();
            Console.WriteLine("Replay server on http://127.0.0.1:" + Port + "/");

            while (true)
            {
                HttpListenerContext Context = Listener.GetContext();
                Answer(Context.Request, Context.Response);
                Context.Response.Close();
            }
        }

        static void Answer(HttpListenerRequest _Request, HttpListenerResponse _Response)
        {
            Match M = Regex.Match(_Request.Url.AbsolutePath, "^/Challenge([0-9]+)/(AddReplay|GetReplay)/$");
            if (!M.Success)
            {
                _Response.StatusCode = 404;
                return;
            }

            int Challenge = int.Parse(M.Groups[1].Value);
            if (!Replays.ContainsKey(Challenge))
            {
                Replays[Challenge] = new List<byte[]>();
                NextReplay[Challenge] = 0;
            }
            List<byte[]> List = Replays[Challenge];

            if (M.Groups[2].Value == "AddReplay")
            {
                MemoryStream Body = new MemoryStream();
                _Request.InputStream.CopyTo(Body);
                List.Add(Body.ToArray());
                Console.WriteLine("Challenge" + Challenge + ": replay of " + Body.Length + " bytes kept");
                return;
            }

            // An empty body when the challenge has no replay yet.
            if (List.Count == 0)
            {
                return;
            }

            byte[] Replay = List[NextReplay[Challenge] % List.Count];
            NextReplay[Challenge]++;
            _Response.OutputStream.Write(Replay, 0, Replay.Length);
        }
    }
}
