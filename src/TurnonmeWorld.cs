using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;

namespace telvolia
{
    public class TurnonmeWorld
    {
 
        private StreamReader rdr;
        private StreamWriter sw;
        private GameState State { get; set; }

        /// <summary>
        /// Retries connecting every 543 ms until it gets a NAME exchange and a state in which we
        /// are alive.
        /// </summary>
        public TurnonmeWorld(int maxTimesteps, bool tcp, string Name="guru meditation")
        {
            TcpClient client = null;
            while (true)
                try
                {
                    client = new TcpClient();
                    client.Connect("127.0.0.1", 54321);
                    sw = new StreamWriter(client.GetStream());
                    // This handshake ends lines with "\r\n", unlike Connection, which uses "\n".
                    sw.Write("NAME " + Name+"\r\n");
                    sw.Flush();
                    rdr = new StreamReader(client.GetStream());

                    State = TurnonmeParser.Parse(rdr.ReadLine());

                    var decision = GameState.Decision.None;

                    // decision is always None here, so an empty string is written.
                    sw.Write(
                            decision == GameState.Decision.A
                                ? "ACCELERATE\n"
                                : decision == GameState.Decision.L
                                    ? "LEFT\n"
                                    : decision == GameState.Decision.R
                                        ? "RIGHT\n"
                                        : decision == GameState.Decision.M ? "MISSILE\n" : decision == GameState.Decision.Mine ? "Mine\n" : "");
                    sw.Flush();

                    State = TurnonmeParser.Parse(rdr.ReadLine());

                    // Skips states until one shows us present with at least 1 energy; the server
                    // closing the connection first throws, and the connection is tried again.
                    while (State == null || State.You == null||State.You.Energy<1)
                        State = TurnonmeParser.Parse(rdr.ReadLine() ?? throw new EndOfStreamException());

                    State.Tick(decision);
                    break;
                }
                catch
                {
                    client?.Close();
                    Thread.Sleep(543);
                }
        }

        public TurnonmeWorld()
        {
        }

        private double Angle(double y, double x)
        {
            return Math.Atan2(y, x);
        }

        private double Radius(Entity p)
        {
            return Math.Sqrt(p.X * p.X + p.Y * p.Y);
        }

        private double CalcAngleDelta(double a, double b)
        {
            // Both terms have the same absolute value, so this returns |a - b| with no wrap-around
            // at 2π.
            return Math.Min(Math.Abs(a - b), Math.Abs(b - a));
        }


        /// <summary>
        /// Every world that connected opened a reader, whatever its tcp flag; the parameterless
        /// constructor leaves rdr null.
        /// </summary>
        public void Dispose()
        {
            if (rdr != null)
            {
                rdr.BaseStream.Close();
            }
        }
    }
}
