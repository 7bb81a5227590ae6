using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;

namespace telvolia.Tests
{
    /// <summary>
    /// Every test that listens on the game's port, 127.0.0.1:54321, so that they never run at once.
    /// </summary>
    public class ServerPortTests
    {
        /// <summary>
        /// Every wait on a socket, a task or the child process is bounded by this, so a silent peer
        /// fails the test with "timed out" instead of hanging it.
        /// </summary>
        static readonly TimeSpan Patience = TimeSpan.FromSeconds(30);

        static T Await<T>(Task<T> task)
        {
            Assert.True(task.Wait(Patience), "timed out");
            return task.Result;
        }

        static Process StartProgram(string workingDirectory, params string[] args)
        {
            var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, WorkingDirectory = workingDirectory };
            // dotnet runs the assembly that holds Program, and any further arguments, such as
            // harness, follow the path.
            start.ArgumentList.Add(typeof(Program).Assembly.Location);
            foreach (var arg in args)
                start.ArgumentList.Add(arg);
            return Process.Start(start);
        }

        static (TcpClient, StreamReader, StreamWriter) Accept(TcpListener listener)
        {
            var client = Await(listener.AcceptTcpClientAsync());
            // AutoFlush sends each written line at once, so the bot sees it without a Flush call.
            return (client, new StreamReader(client.GetStream()), new StreamWriter(client.GetStream()) { AutoFlush = true });
        }

        [Fact]
        public void SingleBotNamesItselfAndAnswersEachState()
        {
            var listener = new TcpListener(IPAddress.Loopback, 54321);
            listener.Start();
            using var program = StartProgram(Directory.GetCurrentDirectory());
            try
            {
                var (client, reader, writer) = Accept(listener);

                Assert.Equal("NAME ZALVITRA[pax]", Await(reader.ReadLineAsync()));
                // A line without a state gives None, which sends nothing.
                writer.WriteLine("{}");
                writer.WriteLine(Lines.TargetAhead);
                Assert.Equal("MISSILE", Await(reader.ReadLineAsync()));
                client.Close();
                // The end of the connection ends the program.
                Assert.True(program.WaitForExit(Patience));
            }
            finally
            {
                // Kill runs even when an assertion fails, so the child process does not outlive
                // the test.
                program.Kill();
                listener.Stop();
            }
        }

        [Fact]
        public void HarnessPlaysARoundAndPrintsTheWinTable()
        {
            var folder = Directory.CreateTempSubdirectory().FullName;
            var listener = new TcpListener(IPAddress.Loopback, 54321);
            listener.Start();
            using var program = StartProgram(folder, "harness");
            try
            {
                var seats = Enumerable.Range(0, 4).Select(_ => Accept(listener)).ToList();
                var names = seats.Select(s => Await(s.Item2.ReadLineAsync()).Substring("NAME ".Length)).ToList();
                foreach (var seat in seats)
                    seat.Item3.WriteLine(Lines.TargetAhead);
                // Path.Combine returns this rooted path itself on Windows. Elsewhere the
                // backslashes are ordinary characters, so the file is made inside the folder,
                // which is also the program's working directory, where the same relative name
                // resolves. Each name gets a score of 1, which the 100% lines expected below
                // match.
                File.WriteAllLines(Path.Combine(folder, @"d:\turnonme\scores.txt"), names.Select(n => n + " 1"));
                foreach (var seat in seats)
                    seat.Item1.Close();

                var table = new List<string>();
                foreach (var name in names.Distinct())
                    table.Add(Await(program.StandardOutput.ReadLineAsync()));
                foreach (var name in names.Distinct())
                    Assert.Contains($"{name}\twon 100% of {names.Count(n => n == name)} games", table);
            }
            finally
            {
                program.Kill();
                listener.Stop();
            }
        }

        [Fact]
        public void WorldWaitsForALiveStateThenCloses()
        {
            var listener = new TcpListener(IPAddress.Loopback, 54321);
            listener.Start();
            try
            {
                // The constructor connects and plays inside a task, so this thread is free to act
                // as its server.
                var world = Task.Run(() => new TurnonmeWorld(100, true, "guru"));
                // A server that closes before you are alive is connected to again.
                Accept(listener).Item1.Close();
                var (client, reader, writer) = Accept(listener);

                Assert.Equal("NAME guru", Await(reader.ReadLineAsync()));
                writer.WriteLine(Lines.TargetAhead);
                // Between two live states comes one where you have 0 energy.
                writer.WriteLine(Lines.State(Lines.Ship(1, -0.5, -0.6, 0, 0), Lines.Ship(2, -0.2, -0.6, 180)));
                writer.WriteLine(Lines.TargetAhead);

                Await(world).Dispose();
                // After Dispose the world's side of the connection is closed, so the read gives
                // null for the end of the stream.
                Assert.Null(Await(reader.ReadLineAsync()));
            }
            finally
            {
                listener.Stop();
            }
        }
    }
}
