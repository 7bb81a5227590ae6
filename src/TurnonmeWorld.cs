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
        private bool _tcp;
        private GameState State { get; set; }

        /// <summary>
        /// Retries connecting every 543 ms until it gets a NAME exchange and a state in which we
        /// are alive.
        /// </summary>
        public TurnonmeWorld(int maxTimesteps, bool tcp, string Name="guru meditation")
        {
            _tcp = tcp;
            TcpClient tcp1 = null;
            while (true)
                try
                {
                    tcp1 = new TcpClient();
                    tcp1.Connect("127.0.0.1", 54321);
                    sw = new StreamWriter(tcp1.GetStream());
                    // This handshake ends lines with "\r\n", unlike Connection, which uses "\n".
                    sw.Write("NAME " + Name+"\r\n");
                    sw.Flush();
                    rdr = new StreamReader(tcp1.GetStream());

                    State = TurnonmeParser.Parse(rdr.ReadLine());

                    var myble = GameState.Decision.None;

                    // myble is always None here, so an empty string is written.
                    sw.Write(
                            myble == GameState.Decision.A
                                ? "ACCELERATE\n"
                                : myble == GameState.Decision.L
                                    ? "LEFT\n"
                                    : myble == GameState.Decision.R
                                        ? "RIGHT\n"
                                        : myble == GameState.Decision.M ? "MISSILE\n" : myble == GameState.Decision.Mine ? "Mine\n" : "");
                    sw.Flush();

                    State = TurnonmeParser.Parse(rdr.ReadLine());

                    // Skips states until one shows us present with at least 1 energy; the server
                    // closing the connection first throws, and the connection is tried again.
                    while (State == null || State.You == null||State.You.Energy<1)
                        State = TurnonmeParser.Parse(rdr.ReadLine() ?? throw new EndOfStreamException());

                    State.Tick(myble);
                    break;
                }
                catch
                {
                    tcp1?.Close();
                    Thread.Sleep(543);
                }
        }

        public TurnonmeWorld()
        {
        }

        private double t(double y, double x)
        {
            return Math.Atan2(y, x);
        }

        private double r(Entity p)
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
