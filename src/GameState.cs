/*
 * Advances a parsed match by one tick. Missiles move first and hit or steer. Then every player in
 * All moves, pays one energy and acts: opponents follow a random table, and the controlled player
 * uses the given Decision. Others, You and Players are lazy caches over All. Setting YouID clears
 * the first two, while Players is built once and keeps the players present at that moment.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace telvolia
{
    public class GameState
    {
        /// <summary>
        /// Id of the controlled player; setting it through YouID drops the cached Others and You.
        /// </summary>
        int _youID = 0;

        List<Player> _others;
        Player _you;
        Dictionary<int, Player> _players;

        /// <summary>
        /// Actions resolved by Player.Decide: L and R rotate, A accelerates, M fires a normal
        /// missile, Mine drops a mine.
        /// </summary>
        public enum Decision
        {
            None,
            L,
            R,
            A,
            M,
            Mine
        }
        /// <summary>
        /// One row per tick modulo 8 and one column per opponent, filled on the first Tick.
        /// </summary>
        int[,] opponentActions;
        public List<Missile> Missiles { get; set; }
        public List<Player> All { get; set; }
        public int YouID {
            get
            {
                return _youID;
            }
            set
            {
                _others = null;
                _you = null;
                _youID = value;
            }
        }

        public IReadOnlyList<Player> Others
        {
            get
            {
                // Built on first read, so players later removed from All still appear here.
                return _others ?? (_others = (from p in All where p.ID != YouID select p).ToList());
            }
        }

        public Player You
        {
            get
            {
                // The dictionary indexer throws KeyNotFoundException if YouID has no matching
                // player.
                return _you ?? (_you = Players[YouID]);
            }
        }

        public Dictionary<int,Player> Players
        {
            get
            {
                return _players ?? (_players = (from p in All select p).ToDictionary(k => k.ID));
            }
        }

        bool first = true;
        int t=0;
        public GameState()
        {
        }

        /// <summary>
        /// Deep-copies missiles and players. The first flag and the action table are not copied, so
        /// a copy builds its own table on its first Tick.
        /// </summary>
        public GameState(GameState copy)
        {
            Missiles = (from p in copy.Missiles select new Missile(p)).ToList();
            All = (from p in copy.All select new Player(p)).ToList();
            YouID = copy.YouID;
        }

        public void Tick(Decision d)
        {
            // Each entry is two uniform doubles multiplied, times 5, truncated, giving 0..4 with
            // low values more likely. For example, 0.9 × 0.5 × 5 = 2.25 becomes 2, which selects M
            // in the array used below.
            if (first)
            {
                first = false;
                opponentActions = new int[8, Others.Count];
                for(int i = 0; i<8; i++)
                {
                    for(int j = 0; j < Others.Count; j++)
                        opponentActions[i, j] = (int)(C.RNG.NextDouble()*C.RNG.NextDouble()*5)%5;
                }
            }
            t++;
            // Walks backward so RemoveAt does not skip the next missile.
            for (int i = Missiles.Count - 1; i >= 0; i--)
            {
                var missile = Missiles[i];
                // A missile is dropped once DoMove reports no energy left or a position inside the
                // sun.
                if (!missile.DoMove())
                {
                    Missiles.RemoveAt(i);
                    continue;
                }
                Player closest = null;
                double cdx=0, cdy=0;
                // The first eligible player is taken regardless of this starting value, because
                // closest is still null.
                double closestd = 99;
                foreach(var kvp in Players)
                {
                    Player player = kvp.Value;
                    if (player.Energy < 1)
                        continue;
                    if (player.ID == missile.Owner)
                        continue;

                    var dx = player.X - missile.X;
                    var dy = player.Y - missile.Y;
                    
                    var sqdist = dx * dx + dy * dy;
                    // The hit radius reuses SUN_RADIUS_SQ, so a hit means within 0.1. For example,
                    // dx 0.06 and dy 0.05 give 0.0061, which is a hit. The owner gains 50 energy
                    // and a point, and the target loses 50.
                    if (sqdist < C.SUN_RADIUS_SQ )
                    {
                        // The owner must be present in Players, or the indexer throws.
                        var my = Players[missile.Owner];
                        my.Energy += C.MISSILE_DAMAGE;
                        my.Score++;
                        player.Energy -= C.MISSILE_DAMAGE;
                        Missiles.RemoveAt(i);
                        break;
                    }
                    else
                    {
                        if (closest == null || sqdist < closestd)
                        {
                            closestd = sqdist;
                            closest = player;
                            cdx = dx;
                            cdy = dy;
                        }
                    }

                }

                // Only missiles parsed with type SEEKING steer; Decide itself creates only NORMAL
                // and MINE.
                if (missile.Type == "SEEKING" && closest != null)
                {
                    missile.Rotation = C.rot(Math.Atan2(cdx, cdy));
                }
            }

            // Walks backward so removals keep indices valid. Players without energy, or whose move
            // fails, leave All.
            for (int i = All.Count - 1; i >= 0; i--)
            {
                var Other = All[i];
                if (Other.Energy < 1)
                {
                    All.RemoveAt(i);
                }
                else if (!Other.DoMove())
                {
                    All.RemoveAt(i);
                    continue;
                }
                else
                {
                    Other.Energy -= 1;
                    Missile bullet1;

                    if (Other.ID != YouID)
                    {
                        // Opponents choose from the table by tick modulo 8 and by their own index
                        // in Others, so each opponent repeats an 8-tick cycle.
                        bullet1 = Other.Decide(new Decision[] { Decision.None, Decision.R, Decision.M, Decision.A, Decision.L }[opponentActions[t%8,Others.ToList().IndexOf(Other)]]);
                    }
                    else
                    {
                        bullet1 = Other.Decide(d);
                    }
                    

                    // New missiles join the list after this tick's missile pass, so they first
                    // move on the next Tick.
                    if (bullet1 != null)
                        Missiles.Add(bullet1);
                }

            }
            // Stops here when You has no energy or is inside the sun. Otherwise You pays one more
            // energy and applies d again.
            if (!You.DoMove())
            {
                return;
            }
            You.Energy -= 1;
            var bullet = You.Decide(d);
            if (bullet != null)
                Missiles.Add(bullet);
        }

    }
}
