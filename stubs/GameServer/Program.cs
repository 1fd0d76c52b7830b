// Stand-in for the game's API server, run on its own: `dotnet run --project stubs/GameServer -- --port N`.
using System;
using System.Threading;

namespace GameServerStub
{
	/// <summary>
	/// Reads --port, --room-port and --tutorial-done, starts the server, then waits until Ctrl+C
	/// stops it.
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port = 5080;
			GameServer server = new GameServer();
			for (int i = 0; i < args.Length; ++i)
			{
				switch (args[i])
				{
					case "--port": port = int.Parse(args[++i]); break;
					case "--room-port": server.RoomServerPort = int.Parse(args[++i]); break;
					case "--tutorial-done": server.NewAccountTutorial = 9; break;
					default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
				}
			}
			Console.WriteLine("game server at " + server.Start(port) + " (" + server.Tables.Characters.Count + " characters, "
				+ server.Tables.Stages.Count + " stages), room server at " + server.RoomServerHost + ":" + server.RoomServerPort + "; Ctrl+C stops it");
			ManualResetEvent stop = new ManualResetEvent(false);
			Console.CancelKeyPress += delegate(object sender, ConsoleCancelEventArgs e)
			{
				e.Cancel = true;
				stop.Set();
			};
			stop.WaitOne();
			server.Stop();
			return 0;
		}
	}
}
