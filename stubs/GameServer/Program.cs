// A plain stand-in for the game's server (not the real one): listens on 127.0.0.1 only.
// Usage: dotnet run --project stubs/GameServer -- --port 8888
using System;
using System.IO;
using System.Threading;
using UnityEngine;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 8888;
            for (int i = 0; i + 1 < args.Length; i += 2)
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
            // The tables are the ones the client ships: point a folder's YDATA/assets at them.
            string src = AppContext.BaseDirectory;
            while (src != null && !File.Exists(Path.Combine(src, "src", "Game.csproj"))) src = Path.GetDirectoryName(src);
            string data = Path.Combine(Path.GetTempPath(), "game-server-" + Environment.ProcessId);
            Directory.CreateDirectory(Path.Combine(data, FirstLoad.DIR_NAME));
            Directory.CreateSymbolicLink(Path.Combine(data, FirstLoad.DIR_NAME, "assets"), Path.Combine(src, "src", "StreamingAssets"));
            Application.persistentDataPath = data;
            Debug.quiet = true;
            UIManager.LoadConfigs();
            Server server = Server.Start(port);
            Console.WriteLine("game server stand-in on 127.0.0.1:" + server.Port);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
