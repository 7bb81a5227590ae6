/*
 * Runs bots against a game server that speaks one text line per message over TCP. Connection turns
 * a socket into send, receive and close delegates; Main plays a single pax bot until the server
 * closes the connection. In harness mode aMain repeatedly starts four randomly drawn bots on
 * threads through StartBot, joins them via the shared threads list, then adds up a scores file
 * into per-name win percentages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace telvolia
{
    public class Program
    {
        /// <summary>
        /// StartBot adds to this list and aMain joins and clears it, both from the main thread; the
        /// bot threads never touch it.
        /// </summary>
        static List<Thread> threads = new List<Thread>();

        /// <summary>
        /// Starts one background bot thread that loops receive, decide, send until the read throws
        /// or yields null; the thread is recorded in threads so the harness can join it.
        /// </summary>
        static void StartBot(string name, Func<GameState, GameState.Decision> actor, string host = "127.0.0.1", int port = 54321, bool timing = false)
        {
            var f = new Thread(() =>
            {
                var connect = new Connection(name, host, port);
                while (true)
                {
                    GameState state;
                    try
                    {
                        if (timing)
                        {
                            // With timing on, prints how many milliseconds were spent waiting for
                            // each state.
                            var now = DateTime.Now;
                            state = connect.ReceiveState();
                            var end = DateTime.Now.Subtract(now);
                            Console.WriteLine(end.TotalMilliseconds);
                        }
                        else
                            state = connect.ReceiveState();

                    }
                    catch (Exception)
                    {
                        // Any receive failure, including the EndOfStreamException raised when the
                        // server closes, ends the loop so the connection is still closed.
                        break;
                    }
                    // Unlike Main, a null state stops this bot instead of being passed to it.
                    if (state == null)
                        break;
                    connect.SendDecision(actor(state));
                }
                connect.Close();
            })
            {IsBackground = true};
            f.Start();

            threads.Add(f);

        }

        /// <summary>
        /// The constructor connects and sends the NAME line at once, so an unreachable server
        /// throws here.
        /// </summary>
        public class Connection
        {
            public Action<GameState.Decision> SendDecision { get; private set; }
            public Func<GameState> ReceiveState { get; private set; }
            public Action Close { get; private set; }
            public Connection(string name, string host = "127.0.0.1", int port = 54321)
            {
                var tcp = new System.Net.Sockets.TcpClient();
                // Disables Nagle batching so each short line goes out without delay.
                tcp.NoDelay = true;
                tcp.Connect(host, port);
                var sw = new System.IO.StreamWriter(tcp.GetStream());
                var rdr = new System.IO.StreamReader(tcp.GetStream());

                var Send = new Action<string>(s =>
                {
                    // Write errors are printed, not thrown, so a broken connection shows up at the
                    // next receive.
                    try
                    {
                        sw.Write(s + "\n");
                        sw.Flush();
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e);
                    }
                });

                SendDecision = new Action<GameState.Decision>(d =>
                {
                    // None sends nothing; a value not in the chain sends a bare newline.
                    if (d != GameState.Decision.None)
                        Send(
                            d == GameState.Decision.A
                                ? "ACCELERATE"
                                : d == GameState.Decision.L
                                    ? "LEFT"
                                    : d == GameState.Decision.R
                                        ? "RIGHT"
                                        : d == GameState.Decision.M ? "MISSILE" : d == GameState.Decision.Mine ? "MINE" : "");
                });

                ReceiveState = () =>
                {
                    // End of stream becomes an exception, which Main catches to stop and StartBot
                    // treats as a break.
                    var w = rdr.ReadLine() ?? throw new System.IO.EndOfStreamException();
                    return TurnonmeParser.Parse(w);
                };
                Close = tcp.Close;

                Send("NAME " + name);
            }
        }

        /// <summary>
        /// Single-bot entry point: plays one connection, until the server closes it, with a pax bot
        /// that searches 70 steps.
        /// </summary>
        static void Main(string[] args)
        {
            if (args.Length == 1 && args[0] == "harness")
            {
                aMain(args);
                return;
            }

            string ip = "203.0.113.10";
            // Only this assignment takes effect, so the bot connects on the local machine at port
            // 54321.
            ip = "127.0.0.1";
            int port = 54321;
            // A depth of 70 searches 140 half-steps ahead.
            var h = new ZALVITRA_pax(70);

            var conn = new Connection("ZALVITRA[pax]", ip, port);
            // A null state, from a line without a game state, is passed to the bot, which answers
            // None and resets its predictions; the server closing the connection ends the loop.
            try
            {
                while (true)
                    conn.SendDecision(h.PaxilonHydrochlorate(conn.ReceiveState()));
            }
            catch (System.IO.EndOfStreamException)
            {
            }
        }

        static void aMain(string[] args)
        {
            // Factories give each game a fresh bot with empty prediction state; the four Holistic
            // entries raise its chance of being drawn and allow several copies in one game.
            var roster = new List<Func<IPax>>();
            roster.Add(() => new ZALVITRA_Holistic());
            roster.Add(() => new ZALVITRA_Holistic());
            roster.Add(() => new ZALVITRA_Holistic());
            roster.Add(() => new ZALVITRA_Holistic());
            roster.Add(() => new ZALVITRA_pax(70));
            roster.Add(() => new ZALVITRA_paxx(70));
            roster.Add(() => new ZALVITRA_Pred());
            roster.Add(() => new ZALVITRA_Hydro());
            roster.Add(() => new ZALVITRA_Idgaf());
            roster.Add(() => new ZALVITRA_foo());
            roster.Add(() => new ZALVITRA_igor());
            roster.Add(() => new ZALVITRA_zefix());
            roster.Add(() => new shaddressive());
            var rnd = new Random();
            var points = new Dictionary<string, int>();
            var played = new Dictionary<string, int>();

            while (true)
            {
                const string ip = "127.0.0.1";
                const int port = 54321;
                var pool = roster.ToList();
                // Exactly four bots per game; removing each drawn factory from the copied pool
                // stops one entry from being picked twice.
                Enumerable.Range(0, 4).ToList().ForEach(p =>
                {
                    var idx = rnd.Next(0, pool.Count);
                    var bot = pool[idx]();
                    pool.RemoveAt(idx);
                    // Both tallies start at 0 on a name's first appearance so the score loop can
                    // add to them.
                    if (!played.ContainsKey(bot.Name))
                    {
                        played.Add(bot.Name, 0);
                        points.Add(bot.Name, 0);
                    }
                    played[bot.Name]++;
                    StartBot(bot.Name, bot.PaxilonHydrochlorate, host: ip, port: port, timing: false);
                });

                // Each thread ends when its connection read fails or yields null, so this waits
                // for the whole game.
                foreach (var thread in threads)
                {
                    thread.Join();
                    Thread.Sleep(1);
                }
                Thread.Sleep(1);
                threads.Clear();

                // Each line must be a name, a space and an integer; int.Parse throws otherwise,
                // and a name missing from points throws at the sum.
                var lines = System.IO.File.ReadAllLines(@"d:\turnonme\scores.txt");

                var scores = lines.Select(p => new Tuple<string, int>(p.Split(' ')[0], int.Parse(p.Split(' ')[1])))
                    .ToList();

                foreach (var scorerecord in scores)
                    points[scorerecord.Item1] += scorerecord.Item2;

                Console.Clear();
                foreach (var pll in played)
                {
                    // Points are shown as a rounded percentage of games played: 3 over 8 gives
                    // 37.5, which rounds to 38.
                    Console.WriteLine("{0}\twon {1}% of {2} games", pll.Key, Math.Round(points[pll.Key] * 100.00 / pll.Value).ToString().PadLeft(3), pll.Value);
                }
            }


        }
    }
}
