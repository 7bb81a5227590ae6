/*
 * Picks fire straight, turn left or turn right by testing many candidate missiles against
 * predicted futures of the other players. Two dictionaries keep, per missile and per player ID, a
 * linked list whose first node is the current observation and whose later nodes are future ticks,
 * up to PRED_STEPS nodes and ended early by a null when a move fails. Each decision reconciles and
 * extends those tracks from the new GameState, fans out candidate shots from our next position
 * over HUNT_STEPS ticks, then follows every candidate up to SEE_STEPS ticks more. The decision
 * attached to the first candidate that comes within SUN_RADIUS_SQ of a player is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace telvolia
{
    public class ZALVITRA_Pred : IPax
    {
        /// <summary>
        /// Longest track kept, counting the node for the current tick.
        /// </summary>
        private const int PRED_STEPS = 1000;
        /// <summary>
        /// Step s of the fan adds 2s + 1 candidates, so 10 steps add 100 to the first straight
        /// shot, 101 in all.
        /// </summary>
        private const int HUNT_STEPS = 10;
        /// <summary>
        /// Further ticks that candidates are followed once the fan is complete.
        /// </summary>
        private const int SEE_STEPS = 1000;
        Dictionary<int, LinkedList<Missile>> MissilePredictions = new Dictionary<int, LinkedList<Missile>>();
        Dictionary<int, LinkedList<Player>> PlayerPredictions = new Dictionary<int, LinkedList<Player>>();

        /// <summary>
        /// Extends a track from its last node until it has PRED_STEPS nodes or ends in null; an
        /// empty track stays empty because Last is null.
        /// </summary>
        private void PredictMissile(int id)
        {
            var track = MissilePredictions[id];

            while (track.Count < PRED_STEPS && track.Last != null && track.Last.Value != null)
            {
                Missile missile = new Missile(track.Last.Value);
                track.AddLast(missile.DoMove() ? missile : null);
            }
        }

        private void PredictMissiles(GameState gamestate)
        {
            gamestate.Missiles.ForEach(m =>
            {
                if (!MissilePredictions.ContainsKey(m.ID))
                    MissilePredictions.Add(m.ID, new LinkedList<Missile>(new Missile[] { m }));
                else
                {
                    var track = MissilePredictions[m.ID];

                    // After the drop the node predicted for this tick is first; a track that held
                    // only one node is now empty, and PredictMissile leaves it so.
                    if (track.Count > 0)
                        track.RemoveFirst();

                    var f = track.First;

                    if (f != null)
                    {
                        var d = f.Value.SqDistTo(m);
                        // A prediction off by more than squared distance 1e-5, or the null that
                        // ended the track, restarts the track from the observed missile.
                        if (d > 1e-5)
                        {
                            track.Clear();
                            track.AddLast(m);
                        }
                    }
                }

                // Extension runs after reconciliation, so each tick tops the track up by one node,
                // or rebuilds it fully after a reset.
                PredictMissile(m.ID);
            });

            // Tracks for IDs no longer observed are removed.
            MissilePredictions.Keys.Where(p => gamestate.Missiles.All(q => q.ID != p)).ToList().ForEach(q => MissilePredictions.Remove(q));
        }

        private void PredictPlayer(int id)
        {
            var track = PlayerPredictions[id];

            while (track.Count < PRED_STEPS && track.Last != null && track.Last.Value != null)
            {
                Player player = new Player(track.Last.Value);
                track.AddLast(player.DoMove(false) ? player : null);
            }
        }

        private void PredictPlayers(GameState gamestate)
        {
            // Players use the same reconciliation and drift rule as missiles.
            gamestate.All.ForEach(p =>
            {
                if (!PlayerPredictions.ContainsKey(p.ID))
                    PlayerPredictions.Add(p.ID, new LinkedList<Player>(new Player[] { p }));
                else
                {
                    var l = PlayerPredictions[p.ID];

                    if (l.Count > 0)
                        l.RemoveFirst();

                    var f = l.First;

                    if (f != null)
                    {
                        var d = f.Value.SqDistTo(p);
                        if (d > 1e-5)
                        {
                            l.Clear();
                            l.AddLast(p);
                        }
                    }
                }
                PredictPlayer(p.ID);
            });

            PlayerPredictions.Keys.Where(p => gamestate.All.All(q => q.ID != p)).ToList().ForEach(q => PlayerPredictions.Remove(q));
        }

        /// <summary>
        /// Empties both caches so play restarts from fresh observations.
        /// </summary>
        private void ClearState()
        {
            PlayerPredictions.Clear();
            MissilePredictions.Clear();
        }
        public GameState.Decision PaxilonHydrochlorate(GameState gamestate)
        {
            // A state in which our own ID is not among Players is handled like a null state.
            if (gamestate == null || !gamestate.Players.ContainsKey(gamestate.YouID))
            {
                ClearState();
                return GameState.Decision.None;
            }

            // Predict missiles and players
            PredictMissiles(gamestate);
            PredictPlayers(gamestate);

            // our predicted position after we steer this tick
            Player self = new Player(gamestate.You);
            self.DoMove(false);
            self.Energy -= 1; // use a little to steer

            // generate lots of missiles over a spread of rotations, then hunt with them
            var missiles = new List<PredictionMissile>(100);
            missiles.Add(new PredictionMissile(GameState.Decision.M, self.Decide(GameState.Decision.M)));

            // Empty tracks give a null first node and are dropped here, so those players are not
            // targeted.
            var players = gamestate.Others
                .Select(p => PlayerPredictions[p.ID].First)
                .Where(p => p != null)
                .ToList();

            // Targets move one tick ahead to match self, which has already been moved one tick.
            for (int i = 0; i < players.Count; i++)
                if (players[i].Next != null && players[i].Next.Value != null)
                    players[i] = players[i].Next;

            // phase 1 - see how the choices made so far pan out
            // and add new choices for each rotation
            for (int step = 0; step < HUNT_STEPS; step++)
            {
                // step our predefined missiles and see if that leads to a kill
                for (int mi = 0; mi < missiles.Count; mi++)
                {
                    var sperm = missiles[mi];
                    // Every candidate moves one tick per step; list order decides ties, so the
                    // straight shot added first wins over fan shots that hit in the same tick.
                    if (sperm.DoMove())
                    {
                        var fertilizedEgge = players.FirstOrDefault(p => sperm.SqDistTo(p.Value) < C.SUN_RADIUS_SQ);
                        if (fertilizedEgge != null)
                        {
                            return sperm.ToGet;
                        }
                    }
                }

                // modify the next tick to face at each rotation
                self.Rotate(-step, 1);
                for (int r = -step; r <= step; r++)
                {                        
                    missiles.Add(
                        new PredictionMissile(
                            r < 0 ? GameState.Decision.L : r > 0 ? GameState.Decision.R : step == 0 ? GameState.Decision.M : GameState.Decision.None,
                        self.Decide(GameState.Decision.M))
                    );
                    self.Rotate(1, 0);
                }

                // step the other objects for each iteration
                for (int i = 0; i < players.Count; i++)
                    if (players[i].Next != null && players[i].Next.Value != null)
                        players[i] = players[i].Next;
            }

            // Now, for each missile, follow it all the way forward until it leads to victory
            // If it never leads to victory, just bail
            for (int step = 0; step < SEE_STEPS; step++)
            {
                for (int mi = 0; mi < missiles.Count; mi++)
                {
                    var sperm = missiles[mi];
                    {
                        if (sperm.DoMove())
                        {
                            var hit = players.FirstOrDefault(p => sperm.SqDistTo(p.Value) < C.SUN_RADIUS_SQ);
                            if (hit != null)
                            {
                                return sperm.ToGet;
                            }
                        }
                    }
                }

                // Cursors stop at the last non-null prediction, so a player whose track ends is
                // assumed to stay there.
                for (int i = 0; i < players.Count; i++)
                    if (players[i].Next != null && players[i].Next.Value != null)
                        players[i] = players[i].Next;
            }

            // No candidate reached a player in either phase.
            return GameState.Decision.None;
        }

        public string Name
        {
            get
            {
                return "pred";
            }
        }
    }
}
