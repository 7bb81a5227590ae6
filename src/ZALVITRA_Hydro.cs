/*
 * Picks this turn's decision by scoring whole plans of decisions against one shared forecast of
 * the other players and missiles, then returning the first decision of the best plan. Candidate
 * plans wait in a FIFO queue that starts with fixed turn, thrust and fire patterns. When the queue
 * empties, variants of the best plan so far are queued. The search ends at a wall-clock limit.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace telvolia
{
    public partial class ZALVITRA_Hydro : IPax
    {
        public GameState.Decision PaxilonHydrochlorate(GameState gamestate)
        {
            if (gamestate == null) return GameState.Decision.None;
            var tStart = DateTime.Now;
            // One 321-step forecast with no plan of your own is built once and shared by every
            // candidate, so the other entities' motion is never recomputed per plan.
            var state = new PredictiveGameState(gamestate, 321, null);
            var solutions = new List<LinkedList<GameState.Decision>>();
            var open = new Queue<LinkedList<GameState.Decision>>();
            var bestScore = 0.0;
            var res = GameState.Decision.None;
            var maxSolutionIndex = -1;
            var you = gamestate.You;
            // If your player cannot make its move, nothing is searched and None is returned.
            if (!you.DoMove(false)) return GameState.Decision.None;
            Action<IEnumerable<GameState.Decision>, GameState.Decision> addToOpen =
                (q, p) =>
                {
                    var list = new LinkedList<GameState.Decision>(q);
                    list.AddLast(p);
                    open.Enqueue(list);
                };
            // Each array holds the head node of one forecast list, for missiles not owned by you
            // and for players other than you. Node k of a list is that entity's predicted state at
            // step k.
            var deadMissiles = state.Missiles.Where(q => q.Value.First.Value.Owner != you.ID).Select(q => q.Value.First).ToArray();
            var deadPlayers = state.All.Where(q => q.Value.First.Value.ID != you.ID).Select(q => q.Value.First).ToArray();
            open.Enqueue(new LinkedList<GameState.Decision>(new[] { GameState.Decision.M }));
            addToOpen(new GameState.Decision[1], GameState.Decision.M);
            addToOpen(new[] { GameState.Decision.A }, GameState.Decision.M);
            var left = new LinkedList<GameState.Decision>();
            var accel = new LinkedList<GameState.Decision>();
            var right = new LinkedList<GameState.Decision>();
            // For i from 1 to 179 the plans are i left turns, i thrusts or i right turns, each
            // ending in a fire. With the three seeds above that makes 540 plans.
            for (var i = 1; i < 180; i++)
            {
                left.AddLast(GameState.Decision.L);
                accel.AddLast(GameState.Decision.A);
                right.AddLast(GameState.Decision.R);
                addToOpen(left, GameState.Decision.M);
                addToOpen(accel, GameState.Decision.M);
                addToOpen(right, GameState.Decision.M);
            }
            while (true)
            {
                if (open.Count > 0)
                {
                    // Each candidate starts over with a fresh player copy and an empty HitBy list.
                    // It also gets copies of the forecast cursors, so earlier candidates do not
                    // move them.
                    var missiles = new LinkedList<Missile>();
                    var player = new Player(you);
                    player.HitBy = new List<int>();
                    var deadm = deadMissiles.ToArray();
                    var deadp = deadPlayers.ToArray();
                    var solution = open.Dequeue();
                    var planNode = solution.First;
                    // Each step moves your missiles and scores their hits, applies the next
                    // planned decision, moves the player, takes enemy missile damage and then
                    // advances the other players. Once the plan runs out, the player keeps moving
                    // without new decisions.
                    for (var i = 0; i < state.PredictionSteps; i++)
                    {
                        var m = missiles.First;
                        while (m != null)
                        {
                            m.Value.DoMove();
                            var hit = deadp.FirstOrDefault(p => p.Value.SqDistTo(m.Value) < C.SUN_RADIUS_SQ);
                            if (hit != null)
                            {
                                // The reward shrinks with the step of the hit. At step 0 it is 50
                                // × 1.0001 × 0.6 ≈ 30, and near the last step it falls toward
                                // zero. As in the other bots it is cut to whole energy, so a hit in
                                // the last ten steps adds nothing.
                                var reward = C.MISSILE_DAMAGE * (1.0001 - (double)i / state.PredictionSteps) * 0.6;
                                player.Energy += (int)reward;
                                var next = m.Next;
                                m.List.Remove(m);
                                m = next;
                            }
                            else
                            {
                                m = m.Next;
                            }
                        }
                        if (planNode != null)
                        {
                            var bullet = player.Decide(planNode.Value, true); 
                            if (bullet != null) missiles.AddLast(bullet);
                            planNode = planNode.Next;
                        }
                        // A failed move ends this simulation early, and the energy reached so far
                        // is still scored.
                        if (!player.DoMove(true)) break;
                        for (int f = 0; f < deadm.Length; f++)
                        {
                            var mdir = deadm[f];
                            if (mdir != null && mdir.Value != null)
                            {
                                Missile mv = mdir.Value;
                                // An enemy missile within the hit radius costs MISSILE_DAMAGE and
                                // its slot is cleared so it cannot hit twice. Otherwise its cursor
                                // steps forward.
                                if (mv.SqDistTo(player) < C.SUN_RADIUS_SQ)
                                {
                                    player.Energy -= C.MISSILE_DAMAGE;
                                    deadm[f] = null;
                                }
                                else
                                    deadm[f] = mdir.Next;
                            }
                        }
                        for (int j = 0; j < deadp.Length; j++)
                            if (deadp[j].Value != null)
                                deadp[j] = deadp[j].Next;
                    }
                    // Only strict improvements over the starting score of 0 are stored, so
                    // maxSolutionIndex always points at the last and best entry.
                    if (player.Energy > bestScore)
                    {
                        maxSolutionIndex = solutions.Count;
                        solutions.Add(solution);
                        bestScore = player.Energy;
                        res = solution.First.Value;
                    }
                }
                else
                {
                    // No plan ended above zero energy, so there is nothing to vary and None is
                    // returned.
                    if (maxSolutionIndex == -1)
                    {
                        break;
                    }
                    // This queues the best plan with its first decision doubled, then with it
                    // dropped, then with its last decision doubled. For [L, L, M] that gives [L,
                    // L, L, M], [L, M] and [L, L, M, M]. The drop variant needs a plan of at least
                    // two decisions.
                    var nsol = new LinkedList<GameState.Decision>(solutions[maxSolutionIndex]);
                    nsol.AddFirst(nsol.First.Value);
                    open.Enqueue(nsol);
                    if (nsol.Count > 2)
                    {
                        nsol = new LinkedList<GameState.Decision>(nsol);
                        nsol.RemoveFirst();
                        nsol.RemoveFirst();
                        open.Enqueue(nsol);
                    }
                    nsol = new LinkedList<GameState.Decision>(solutions[maxSolutionIndex]);
                    nsol.AddLast(nsol.Last.Value);
                    open.Enqueue(nsol);
                }
                // The limit is checked only between candidates or variant rounds, so one
                // simulation can run past 48 ms.
                if (DateTime.Now.Subtract(tStart).TotalMilliseconds >= 48) break; 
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
            /// <summary>
            /// Wraps an offset into the ring of PredictionSteps slots. With Time 0 and 321 steps,
            /// Slot(325) is 4.
            /// </summary>
            public int Slot(int t) { return (Time + t) % PredictionSteps; }
        }

        

        public string Name
        {
            get { return "hydro"; }
        }
    }
}
