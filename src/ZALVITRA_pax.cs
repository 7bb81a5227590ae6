/*
 * Picks one decision per state by predicting every missile and player forward and then searching
 * firing sequences. Per-ID track lists survive between calls; each new observation drops the old
 * head and rebuilds the track when the old prediction misses. The search steps a copy of us
 * through alternating rotations, launches a trial missile at each half-step and returns the first
 * action whose missile comes within 0.1 of an enemy's predicted position.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace telvolia
{
    public class ZALVITRA_pax : IPax
    {
        /// <summary>
        /// Sets the search depth, run as twice this many half-steps, and appears in Name: 70 gives
        /// pax70.
        /// </summary>
        private  readonly int HUNT_STEPS ;
        private  const int PRED_STEPS = 70;

        public ZALVITRA_pax(int hsteps = 70)
        {
            HUNT_STEPS = hsteps;
        }


        /// <summary>
        /// Each track starts at the present state and holds one entry per later tick; a null entry
        /// marks where DoMove returned false.
        /// </summary>
        private Dictionary<int, LinkedList<Missile>> MissilePredictions = new Dictionary<int, LinkedList<Missile>>();
        private Dictionary<int, LinkedList<Player>> PlayerPredictions = new Dictionary<int, LinkedList<Player>>();
        
        private void PredictMissile(int id)
        {
            var missiles = MissilePredictions[id];
            // A fresh track of 1 gets 69 clones; after a head is dropped, one entry is added per
            // turn.
            while (missiles.Count < PRED_STEPS && missiles.Last != null && missiles.Last.Value != null)
            {
                var clone = new Missile(missiles.Last.Value);
                missiles.AddLast(clone.DoMove() ? clone : null);
            }
        }

        private void PredictMissiles(GameState gamestate)
        {
            gamestate.Missiles.ForEach(m =>
            {
                if (!MissilePredictions.ContainsKey(m.ID))
                    MissilePredictions.Add(m.ID, new LinkedList<Missile>(new[] { m }));
                else
                {
                    // Drops last turn's head so the former second entry becomes the prediction for
                    // now; if it differs from the observed missile by more than 0.00001 squared
                    // distance, or is the null that ended the track, the track is rebuilt from the
                    // observation.
                    var preds = MissilePredictions[m.ID];
                    if (preds.Count > 0)
                        preds.RemoveFirst();
                    if (preds.First != null)
                    {
                        double accuracy = preds.First.Value.SqDistTo(m);
                        if (accuracy > 0.00001)
                        {
                            preds.Clear();
                            preds.AddLast(m);
                        }
                    }
                }
                PredictMissile(m.ID);
            });
            // ToList snapshots the keys, because removing from a dictionary during enumeration
            // throws.
            MissilePredictions.Keys.Where(p => gamestate.Missiles.All(q => q.ID != p)).ToList()
                .ForEach(q => MissilePredictions.Remove(q));
        }

        private void PredictPlayer(int id)
        {
            var players = PlayerPredictions[id];
            while (players.Count < PRED_STEPS && players.Last != null && players.Last.Value != null)
            {
                var clone = new Player(players.Last.Value);
                players.AddLast(clone.DoMove() ? clone : null);
                // The list holds the same object, so the stored entry loses the 4 energy too and
                // the next clone copies it.
                clone.Energy -= 4;
            }
        }

        private void PredictPlayers(GameState gamestate)
        {
            gamestate.All.ForEach(p =>
            {
                if (!PlayerPredictions.ContainsKey(p.ID))
                    PlayerPredictions.Add(p.ID, new LinkedList<Player>(new[] { p }));
                else
                {
                    var preds = PlayerPredictions[p.ID];
                    if (preds.Count > 0)
                        preds.RemoveFirst();
                    if (preds.First != null)
                    {
                        var accuracy = preds.First.Value.SqDistTo(p);
                        if (accuracy > 0.00001)
                        {
                            preds.Clear();
                            preds.AddLast(p);
                        }
                    }
                }
                PredictPlayer(p.ID);
            });
            PlayerPredictions.Keys.Where(p => gamestate.All.All(q => q.ID != p)).ToList()
                .ForEach(q => PlayerPredictions.Remove(q));
        }

        private void ClearState()
        {
            PlayerPredictions.Clear();
            MissilePredictions.Clear();
        }
        public GameState.Decision PaxilonHydrochlorate(GameState gamestate)
        {

            // Without us in the game every track is discarded, so stale predictions are never
            // checked against a new round.
            if (gamestate == null || !gamestate.Players.ContainsKey(gamestate.YouID))
            {
                ClearState();
                return GameState.Decision.None;
            }

            // Tracks must be updated first, since the enemy positions below are read from them.
            PredictMissiles(gamestate);
            PredictPlayers(gamestate);

            // Our copy is advanced one tick to the pose where the next decision takes effect.
            var sperm = new Player(gamestate.You);
            sperm.DoMove();
            sperm.Energy -= 1;



            // One missile for firing now plus one per half-step: 141 for a depth of 70.
            var missiles = new List<Missile>(HUNT_STEPS * 2 + 1);

            missiles.Add(sperm.Decide(GameState.Decision.M));

            // Each enemy starts one node past its present state to match our advanced copy; a
            // track ending in null stays on its last real node.
            var enemies = gamestate.Others.Select(p => PlayerPredictions[p.ID].First).Where(p => p != null).ToList();
            for (var i = 0; i < enemies.Count; i++)
                enemies[i] = enemies[i].Next != null && enemies[i].Next.Value != null
                    ? enemies[i].Next
                    : enemies[i];

            for (var step = 0; step < HUNT_STEPS * 2; step++)
            {
                for (var i = 0; i < missiles.Count; i++)
                {
                    var missile = missiles[i];
                    // Missiles launched earlier are checked first, so the earliest successful
                    // action wins.
                    if (missile.DoMove())
                    {
                        // Squared distance under 0.01 counts as a hit within 0.1.
                        var hit = enemies.FirstOrDefault(p => missile.SqDistTo(p.Value) < 0.01);
                        if (hit != null)
                            return i == 0
                                ? GameState.Decision.M
                                : ((i % 2 == 0) ? GameState.Decision.L : GameState.Decision.R);
                    }
                }
                // Only even steps move our copy and cost it energy; odd steps just rotate it.
                if (step % 2 == 0)
                {
                    sperm.Rotate(step, 1);
                    sperm.DoMove();
                    sperm.Energy -= 1;
                }
                else
                    sperm.Rotate(-step);
                missiles.Add(sperm.Decide(GameState.Decision.M));
                // Enemies advance one node every step, whether or not our copy moved.
                for (var i = 0; i < enemies.Count; i++)
                    enemies[i] = enemies[i].Next != null && enemies[i].Next.Value != null
                        ? enemies[i].Next
                        : enemies[i];
            }

            // No trial missile hit within the horizon.
            return GameState.Decision.None;
        }

        public string Name => "pax" + HUNT_STEPS;
    }
}
