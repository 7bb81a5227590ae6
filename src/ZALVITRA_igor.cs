/*
 * Picks a decision by breadth-first search over plans. Each plan gets its own forecast and is
 * scored by your player's final energy. Every scored plan is then extended by each of five
 * decisions, and the first decision of the best plan seen before the time limit is returned.
 */
using System;
using System.Collections.Generic;

namespace telvolia
{
    public partial class ZALVITRA_igor : IPax
    {
        public GameState.Decision PaxilonHydrochlorate(GameState gamestate)
        {
            if (gamestate == null) return GameState.Decision.None;
            var tStart = DateTime.Now;
            // The search starts from one empty plan scored 0. It never beats the starting
            // bestScore of 0, so First is read only on non-empty plans.
            var optimumSolutions = new LinkedList<Tuple<double, int, LinkedList<GameState.Decision>>>(new[] { new Tuple<double, int, LinkedList<GameState.Decision>>(0, 0, new LinkedList<GameState.Decision>()) });
            var open = new Queue<LinkedList<GameState.Decision>>();
            var bestScore = 0.0;
            var res = GameState.Decision.None;
            var bestYpos = 0;
            var you = gamestate.You;
            if (!you.DoMove(false)) return GameState.Decision.None;
            Action<IEnumerable<GameState.Decision>, GameState.Decision> addToOpen =
                (q, p) =>
                {
                    var list = new LinkedList<GameState.Decision>(q);
                    list.AddLast(p);
                    open.Enqueue(list);
                };
            while (true)
            {
                if (open.Count > 0)
                {
                    var solution = open.Dequeue();
                    // Each candidate gets a fresh 234-step forecast built with its own plan.
                    var state = new PredictiveGameState(gamestate, 234, solution);
                    // Trailing null entries are skipped to reach your player's last predicted
                    // state, whose energy is the score.
                    var last = state.All[gamestate.YouID].Last;
                    while (last.Value == null) last = last.Previous;
                    // ypos is 0 in every stored tuple, so the Item2 tie-break never prefers a
                    // later plan of equal energy.
                    var ypos = 0;
                    var player = last.Value;
                    optimumSolutions.AddLast(new Tuple<double, int, LinkedList<GameState.Decision>>(player.Energy, ypos, solution));
                }
                else
                {
                    // Once a level is fully scored, each plan is checked against the best and
                    // extended five ways. Five plans of depth 1 become 25 of depth 2 and 125 of
                    // depth 3.
                    var node = optimumSolutions.First;
                    while (node != null)
                    {
                            var solution = node.Value.Item3;
                            if (node.Value.Item1 > bestScore || node.Value.Item1 == bestScore && node.Value.Item2 > bestYpos)
                            {
                                bestScore = node.Value.Item1;
                                bestYpos = node.Value.Item2;
                                res = solution.First.Value;
                            }
                            addToOpen(solution, GameState.Decision.None);
                            addToOpen(solution, GameState.Decision.L);
                            addToOpen(solution, GameState.Decision.R);
                            addToOpen(solution, GameState.Decision.A);
                            addToOpen(solution, GameState.Decision.M);
                            node = node.Next;
                    }
                    optimumSolutions.Clear();
                }
                // The limit is checked after each forecast or expansion round, so one of them can
                // run past 42 ms.
                if (DateTime.Now.Subtract(tStart).TotalMilliseconds >= 42) break; 
            }
            return res;  
        }

        partial class PredictiveGameState
        {
            public int PredictionSteps { get; private set; }
            public Dictionary<int, LinkedList<Missile>> Missiles { get; set; }
            public Dictionary<int, LinkedList<Player>> All { get; set; }
            public int Time { get; private set; }
            /// <summary>
            /// Takes the forecast of Aggis.Future built with the same three arguments.
            /// </summary>
            public PredictiveGameState(GameState state, int predictionSteps, LinkedList<GameState.Decision> plan)
            {
                var future = new Aggis.Future(state, predictionSteps, plan);
                PredictionSteps = future.PredictionSteps;
                Missiles = future.Missiles;
                All = future.All;
            }
            public int Slot(int t) { return (Time + t) % PredictionSteps; }
        }
        
        public string Name
        {
            get { return "igor"; }
        }
    }
}
