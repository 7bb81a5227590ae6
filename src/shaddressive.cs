/*
 * Aims at the other player with the most energy: it projects that player forward under a pull
 * toward the origin for dist/0.04 ticks, fires when facing within 5 degrees of the projected point
 * and otherwise turns toward it.
 */
using System;

namespace telvolia
{
    class shaddressive : IPax
    {
        public GameState.Decision PaxilonHydrochlorate(GameState gamestate)
        {
            if (gamestate == null)
                return GameState.Decision.None;

            var us = gamestate.You;
            var them = gamestate.Others;

            var energy = 0.0;
            Player enemy = null;

            // Energy starts at 0, so only players with positive energy qualify, and ties keep the
            // first.
            foreach (var p in them)
                if (p.Energy > energy)
                {
                    enemy = p;
                    energy = p.Energy;
                }

            if (enemy == null) return GameState.Decision.None;

            var dX = enemy.X - us.X;
            var dY = enemy.Y - us.Y;

            var dist = Math.Sqrt(Math.Pow(dX, 2) + Math.Pow(dY, 2));
            // At a distance of 0.5 this is 12.5, and the loop runs 13 times.
            var numMissilesArrival = dist / 0.04;

            var eX = enemy.X;
            var eY = enemy.Y;
            var eVelX = enemy.VelocityX;
            var eVelY = enemy.VelocityY;

            while (numMissilesArrival > 0)
            {
                var heading = Math.Atan2(eY, eX);
                // The pull is divided by the target's energy, unlike the fixed /1000 in
                // Missile.DoMove.
                var gravityAccel = Math.Sqrt(eX*eX + eY*eY)/ enemy.Energy;

                eVelX -= Math.Cos(heading)*gravityAccel;
                eVelY -= Math.Sin(heading)*gravityAccel;

                eX += eVelX;
                eY += eVelY;
                numMissilesArrival--;
            }

            var rot = us.Rotation;

            var cr = Math.Cos(rot);
            var sr = Math.Sin(rot);

            var dx = eX - us.X;
            var dy = eY - us.Y;

            var l = Math.Sqrt(dx*dx + dy*dy);

            var nx = dx/l;
            var ny = dy/l;

            // The cosine of the angle between our facing and the target direction; Acos gives 0 to
            // 180 degrees.
            var ecy = cr*nx + sr*ny;

            var deg = Math.Acos(ecy)/Math.PI*180;
            if (deg < 5)
            {
                return GameState.Decision.M;
            }

            // The sign of the 2D cross product picks the turn; if the target sits exactly on us
            // the results are NaN and R is returned.
            var tdir = cr*ny - sr*nx;
            if (tdir < 0) return GameState.Decision.L;
            return GameState.Decision.R;
        }

        public string Name => "shadV2";
    }
}
