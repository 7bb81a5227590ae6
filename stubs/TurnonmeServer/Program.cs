// Stand-in for the game's server, which is not part of this project. It plays the protocol that
// telvolia's bots read: ships and missiles fly in straight lines and wrap at the edges, commands
// cost what src/C.cs says, a missile within 0.1 of a ship moves 50 energy to its owner. It is not
// a rebuild of the game's server.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using telvolia;

namespace TurnonmeServer
{
    class Seat
    {
        public string Name;
        public Player Ship;
        public TcpClient Client;
        public StreamWriter Out;
        public ConcurrentQueue<string> Commands = new ConcurrentQueue<string>();
    }

    static class Program
    {
        const string ScoresFile = @"d:\turnonme\scores.txt";

        /// <summary>
        /// Options: --players N (4), --tick milliseconds (50), --ticks N a game at most (600).
        /// </summary>
        static void Main(string[] args)
        {
            int players = Option(args, "--players", 4), tickMs = Option(args, "--tick", 50), ticks = Option(args, "--ticks", 600);
            var listener = new TcpListener(IPAddress.Loopback, 54321);
            listener.Start();
            Console.WriteLine("listening on 127.0.0.1:54321 for games of {0} players", players);
            while (true)
                PlayGame(listener, players, tickMs, ticks);
        }

        static int Option(string[] args, string name, int fallback)
        {
            var i = Array.IndexOf(args, name);
            return i >= 0 && i + 1 < args.Length ? int.Parse(args[i + 1]) : fallback;
        }

        static void PlayGame(TcpListener listener, int players, int tickMs, int ticks)
        {
            var seats = new List<Seat>();
            while (seats.Count < players)
            {
                var client = listener.AcceptTcpClient();
                client.NoDelay = true;
                var reader = new StreamReader(client.GetStream());
                var hello = reader.ReadLine();
                if (hello == null || !hello.StartsWith("NAME "))
                {
                    client.Close();
                    continue;
                }
                var angle = 2 * Math.PI * seats.Count / players;
                var seat = new Seat
                {
                    Name = hello.Substring(5),
                    Client = client,
                    Out = new StreamWriter(client.GetStream()) { NewLine = "\n" },
                    Ship = new Player
                    {
                        ID = seats.Count + 1,
                        X = 0.5 * Math.Cos(angle),
                        Y = 0.5 * Math.Sin(angle),
                        Rotation = C.rot(angle + Math.PI / 2),
                        Energy = C.START_ENERGY,
                    },
                };
                seats.Add(seat);
                Console.WriteLine("{0} joined as ship {1}", seat.Name, seat.Ship.ID);
                new Thread(() => Listen(reader, seat)) { IsBackground = true }.Start();
            }

            var missiles = new List<Missile>();
            var nextMissileId = 0;
            for (int tick = 1; ; tick++)
            {
                foreach (var seat in seats)
                    Send(seat, State(seat, seats, missiles));
                Thread.Sleep(tickMs);

                foreach (var seat in seats)
                    while (seat.Commands.TryDequeue(out var command))
                    {
                        Console.WriteLine("tick {0} {1}: {2}", tick, seat.Name, command);
                        if (seat.Ship.Energy < 1)
                            continue;
                        var missile = seat.Ship.Decide(Decision(command));
                        if (missile != null)
                        {
                            missile.ID = ++nextMissileId;
                            missiles.Add(missile);
                        }
                    }

                foreach (var seat in seats.Where(s => s.Ship.Energy >= 1))
                    Move(seat.Ship);
                for (int i = missiles.Count - 1; i >= 0; i--)
                {
                    var missile = missiles[i];
                    Move(missile);
                    missile.Energy -= missile.Type == "MINE" ? 1 : 50;
                    var target = seats.Select(s => s.Ship).FirstOrDefault(p => p.ID != missile.Owner && p.Energy >= 1 && p.SqDistTo(missile) < 0.1 * 0.1);
                    if (target != null)
                    {
                        target.Energy -= C.MISSILE_DAMAGE;
                        seats.First(s => s.Ship.ID == missile.Owner).Ship.Energy += C.MISSILE_DAMAGE;
                    }
                    if (target != null || missile.Energy <= 0)
                        missiles.RemoveAt(i);
                }

                if (tick >= ticks || seats.Count(s => s.Ship.Energy >= 1) <= 1)
                    break;
            }

            var most = seats.Max(s => s.Ship.Energy);
            File.WriteAllLines(ScoresFile, seats.Select(s => s.Name + " " + (s.Ship.Energy == most ? 1 : 0)));
            Console.WriteLine("game over: {0}", string.Join(", ", seats.Select(s => s.Name + " " + s.Ship.Energy)));
            // Shut down the sending side only: every line sent arrives whole, then the end of the
            // stream; the seat's Listen thread closes the client once the player's side ends.
            foreach (var seat in seats)
            {
                try
                {
                    seat.Client.Client?.Shutdown(SocketShutdown.Send);
                }
                catch (SocketException)
                {
                    // The player has left; its Listen thread closes the client.
                }
                catch (ObjectDisposedException)
                {
                }
            }
        }

        static void Listen(StreamReader reader, Seat seat)
        {
            try
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                    seat.Commands.Enqueue(line.Trim());
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            seat.Client.Close();
        }

        static void Send(Seat seat, string line)
        {
            try
            {
                seat.Out.WriteLine(line);
                seat.Out.Flush();
            }
            catch (IOException)
            {
                // A player that has left misses its states; the game goes on without it.
            }
            catch (ObjectDisposedException)
            {
            }
        }

        static GameState.Decision Decision(string command)
        {
            switch (command)
            {
                case "LEFT": return GameState.Decision.L;
                case "RIGHT": return GameState.Decision.R;
                case "ACCELERATE": return GameState.Decision.A;
                case "MISSILE": return GameState.Decision.M;
                case "MINE": return GameState.Decision.Mine;
                default: return GameState.Decision.None;
            }
        }

        static void Move(Entity e)
        {
            e.X = Wrap(e.X + e.VelocityX);
            e.Y = Wrap(e.Y + e.VelocityY);
        }

        static double Wrap(double v)
        {
            return v > 1 ? v - 2 : v < -1 ? v + 2 : v;
        }

        static string State(Seat seat, List<Seat> seats, List<Missile> missiles)
        {
            return "{\"gamestate\":{\"missiles\":[" + string.Join(",", missiles.Select(m => Json(m, ",\"owner\":" + m.Owner)))
                + "],\"others\":[" + string.Join(",", seats.Where(s => s != seat).Select(s => Json(s.Ship, "")))
                + "],\"you\":" + Json(seat.Ship, "") + "}}";
        }

        static string Json(Entity e, string extra)
        {
            return string.Format(CultureInfo.InvariantCulture,
                "{{\"id\":{0},\"x\":{1:R},\"y\":{2:R},\"rotation\":{3},\"energy\":{4},\"velocityX\":{5:R},\"velocityY\":{6:R}{7}}}",
                e.ID, e.X, e.Y, (int)Math.Round(e.Rotation / C.DEG2RAD), (int)e.Energy, e.VelocityX, e.VelocityY, extra);
        }
    }
}
