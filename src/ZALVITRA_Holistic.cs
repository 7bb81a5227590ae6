/*
 * Chooses each tick whether to fire straight, turn left or turn right by searching for a shot that
 * a simulation says will hit another player. A nested PredictiveGameState keeps, per missile and
 * per player ID, a linked list whose first node is the current observation and whose later nodes
 * are predicted future ticks, with a null value ending a track. Each call first reconciles these
 * tracks with the new GameState through Tick, then spends the rest of about 23 ms extending them
 * with Predict, which also applies missile hits by moving energy and cutting off the tracks those
 * hits make stale. It then walks the others' predicted tracks alongside candidate missiles from
 * the present heading and from headings turned left or right each tick, returning the first
 * decision whose missile lands.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace telvolia
{
    public class ZALVITRA_Holistic : IPax
    {
        /// <summary>
        /// Tick must run once per game tick before Predict, because Tick is what advances each
        /// track by dropping its oldest node.
        /// </summary>
        private class PredictiveGameState
        {
            /// <summary>
            /// Depth of each Predict walk in ticks, and also the horizon of the decision search.
            /// </summary>
            public int PredictionSteps { get; private set; }
            public Dictionary<int, LinkedList<Missile>> Missiles { get; set; }
            public Dictionary<int, LinkedList<Player>> All { get; set; }
            public int Time { get; private set; }

            /// <summary>
            /// Wraps a tick offset into the range 0 to PredictionSteps - 1; with Time 0 and the
            /// default 432 steps, Slot(433) is 1.
            /// </summary>
            public int Slot(int t)
            {
                return (Time + t) % PredictionSteps;
            }

            public PredictiveGameState(int predictionSteps = 432)
            {
                PredictionSteps = predictionSteps;
                Missiles = new Dictionary<int, LinkedList<Missile>>();
                All = new Dictionary<int, LinkedList<Player>>();
            }
            /// <summary>
            /// Walks every track one tick at a time from its first node and appends a predicted
            /// node wherever a track ends before the walk does, so repeated calls add work only
            /// past the old frontier and tracks grow to PredictionSteps + 1 nodes.
            /// </summary>
            public void Predict()
            {
                // One cursor per track, pointing at the node for the tick being simulated; all
                // missile cursors move before the player cursors in each tick.
                var mc = Missiles
                    .Select(q => q.Value.First).ToArray();
                var pc = All
                    .Select(q => q.Value.First).ToArray();

                for (int time = 0; time < PredictionSteps; time++)
                {
                    for (int i = 0; i < mc.Length; i++)
                    {
                        var x = mc[i];
                        // A null value is a missile whose flight ended or that was consumed by a
                        // hit; its cursor stays here.
                        if (x.Value == null)
                            continue;

                        // The new node is built from a copy so the current node is not changed; a
                        // false DoMove records the end of flight as a null node.
                        if (x.Next == null)
                        {
                            Missile m = new Missile(x.Value);
                            Missiles[m.ID].AddLast(m.DoMove() ? m : null);
                        }


                        var next = x.Next.Value;
                        if (next != null)
                        {
                            // Tests the missile's next position against every player's current
                            // cursor, skipping the missile's owner; the first player within
                            // SUN_RADIUS_SQ counts as hit.
                            var hit = pc.FirstOrDefault(p => next.SqDistTo(p.Value) < C.SUN_RADIUS_SQ && !(next.Owner == p.Value.ID));
                            if (hit != null)
                            {
                                var target = hit.Value;

                                if (target.HitBy == null) target.HitBy = new List<int>();
                                // HitBy lets the damage apply once per missile, so re-walking the
                                // same hit on a later Predict call does not charge it twice.
                                if (!target.HitBy.Contains(next.ID))
                                {
                                    target.HitBy.Add(next.ID);
                                    target.Energy -= C.MISSILE_DAMAGE;
                                    var shooter = pc.FirstOrDefault(q => q.Value != null && q.Value.ID == next.Owner);
                                    if (shooter != null)
                                    {
                                        // The shooter gains what the target loses, and both tracks
                                        // are cut back to their current node because their later
                                        // states were computed with the old energy.
                                        shooter.Value.Energy += C.MISSILE_DAMAGE;

                                        while (shooter.Next != null)
                                            shooter.List.RemoveLast();
                                    }
                                    while (hit.Next != null)
                                        hit.List.RemoveLast();
                                }
                                // The missile's track ends at the hit node, which is set to null,
                                // so the missile vanishes in the tick it hits.
                                while (x.Next != null && x.Next.Next != null)
                                    x.List.RemoveLast();
                                x.Next.Value = null;
                            }
                        }

                        mc[i] = x.Next;
                    }
                    // A player cut back by a hit has no next node here, so this loop regrows its
                    // track from the adjusted energy in the same tick.
                    for (int i = 0; i < pc.Length; i++)
                    {
                        var x = pc[i];
                        if (x.Value == null)
                            continue;

                        if (x.Next == null)
                        {
                            Player p = new Player(x.Value);
                            All[p.ID].AddLast(p.DoMove(true) ? p : null);
                        }

                        pc[i] = x.Next;
                    }
                }
            }

            /// <summary>
            /// Drops the oldest node of each track so the prediction for this tick becomes first,
            /// compares it with the observation and resets a drifted track to the observation
            /// alone; a null state empties both caches.
            /// </summary>
            public void Tick(GameState state)
            {
                if (state == null)
                {
                    Missiles.Clear();
                    All.Clear();
                    return;
                }

                state.Missiles.ForEach(p =>
                {
                    if (!Missiles.ContainsKey(p.ID))
                    {
                        Missiles.Add(p.ID, new LinkedList<Missile>(new Missile[] { p }));
                    }
                    else
                    {
                        var L = Missiles[p.ID];

                        if (L.Count > 0)
                        {
                            L.RemoveFirst();
                        }

                        // A track that held only one node is empty after the drop and restarts
                        // from the observation.
                        var r = L.First;

                        if (r != null)
                        {
                            var d = r.Value.SqDistTo(p);
                            // If the prediction drifted by more than about 0.003 units (squared
                            // distance 1e-5), or is the null that ended the track, the whole track
                            // is discarded and restarted from the observation.
                            if (d > 1e-5)
                            {
                                L.Clear();
                                L.AddLast(p);
                            }
                        }
                        else
                            L.AddLast(p);
                    }
                });

                // Tracks for IDs missing from this state are deleted, so Predict's cursors cover
                // only objects still in play.
                Missiles.Keys.Where(p => state.Missiles.All(q => q.ID != p)).ToList().ForEach(p => Missiles.Remove(p));

                // Players follow the same drift rule as missiles.
                state.All.ForEach(p =>
                {
                    if (!All.ContainsKey(p.ID))
                        All.Add(p.ID, new LinkedList<Player>(new Player[] { p }));
                    else
                    {
                        var L = All[p.ID];

                        if (L.Count > 0)
                            L.RemoveFirst();

                        var r = L.First;

                        if (r != null)
                        {
                            var d = r.Value.SqDistTo(p);
                            if (d > 1e-5)
                            {
                                L.Clear();
                                L.AddLast(p);
                            }
                        }
                        else
                            L.AddLast(p);
                    }
                });

                All.Keys.Where(p => state.All.All(q => q.ID != p)).ToList().ForEach(p => All.Remove(p));
            }
        }

        /// <summary>
        /// Kept for the bot's lifetime, so predictions carry over from tick to tick.
        /// </summary>
        private PredictiveGameState prediction = new PredictiveGameState();

        public GameState.Decision PaxilonHydrochlorate(GameState gamestate)
        {
            // Timing starts before Tick, so the 23 ms budget includes reconciliation.
            DateTime t1 = DateTime.Now;

            prediction.Tick(gamestate);

            if (gamestate == null)
                return GameState.Decision.None;

            // If Tick alone used the budget, Predict does not run at all this tick.
            while (DateTime.Now.Subtract(t1).TotalMilliseconds < 23)
            {
                prediction.Predict();
            }

            var self = new Player(gamestate.You);

            // The shot search runs only if our own one-tick move succeeds; otherwise the result is
            // None.
            if (self.DoMove(false))
            {
                var m = self.Decide(GameState.Decision.M);
                // Cursors on the other players' tracks, starting at their current node.
                var others = prediction.All.Keys.Where(p => p != gamestate.YouID).Select(p => prediction.All[p].First).ToArray();
                var ml = new List<Missile>();
                var mr = new List<Missile>();

                // p1 and p2 turn left and right each tick and fire a candidate each time, so ml
                // and mr hold missiles launched after 1, 2, 3 and more turns.
                Player p1 = new Player(self), p2 = new Player(self);

                for (int time = 0; time < prediction.PredictionSteps; time++)
                {
                    p1.DoMove(true); p1.Rotate(-1, 1);
                    p2.DoMove(true); p2.Rotate(1, 1);

                    ml.Add(p1.Decide(GameState.Decision.M));
                    mr.Add(p2.Decide(GameState.Decision.M));

                    // A cursor stops on the last node of its track, so that player is assumed to
                    // stay in its final predicted state.
                    for (int i = 0; i < others.Length; i++)
                        if (others[i].Next != null)
                            others[i] = others[i].Next;

                    // Within a tick the straight shot is checked before left and then right, and
                    // earlier ticks win; if m and an ml missile both hit at tick 5, M is returned.
                    if (m != null)
                    {
                        if (m.DoMove())
                        {
                            if (others.Any(p => p.Value != null && p.Value.SqDistTo(m) < C.SUN_RADIUS_SQ))
                                return GameState.Decision.M;
                        }
                        else
                            m = null;
                    }

                    // Iterating backwards lets RemoveAt drop spent missiles without skipping the
                    // next entry.
                    for (int i = ml.Count - 1; i >= 0; i--)
                        if (ml[i].DoMove())
                        {
                            if (others.Any(p => p.Value != null && p.Value.SqDistTo(ml[i]) < C.SUN_RADIUS_SQ))
                                return GameState.Decision.L;
                        }
                        else
                            ml.RemoveAt(i);

                    for (int i = mr.Count - 1; i >= 0; i--)
                        if (mr[i].DoMove())
                        {
                            if (others.Any(p => p.Value != null && p.Value.SqDistTo(mr[i]) < C.SUN_RADIUS_SQ))
                                return GameState.Decision.R;
                        }
                        else
                            mr.RemoveAt(i);
                }

            }

            // Reached when no candidate hits within PredictionSteps ticks or our own move failed.
            return GameState.Decision.None;
        }

        public string Name
        {
            get
            {
                return "holy";
            }
        }
    }
}
