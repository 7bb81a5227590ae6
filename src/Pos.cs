/*
 * Holds the position, motion and energy of simulated objects and advances a missile by one tick.
 * The copy constructors and CopyFrom duplicate every field, so a predictor can step a clone with
 * DoMove and leave the observed object unchanged. DoMove caps speed, pulls toward the origin,
 * moves, wraps at the edges, then spends energy on thrust chosen by Type.
 */
namespace telvolia
{
    public class Pos
    {
        public Pos()
        {
        }

        public Pos(Pos copy)
        {
            X = copy.X;
            Y = copy.Y;
        }

        public double X { get; set; }
        public double Y { get; set; }
    }

    public class Entity : Pos
    {
        public Entity()
        {
        }

        public Entity(Entity copy) : base(copy)
        {
            ID = copy.ID;
            Energy = copy.Energy;
            Rotation = copy.Rotation;
            VelocityX = copy.VelocityX;
            VelocityY = copy.VelocityY;
        }

        public int ID { get; set; }
        public double Energy { get; set; }
        public double Rotation { get; set; }
        public double VelocityX { get; set; }
        public double VelocityY { get; set; }

        /// <summary>
        /// Copies every Entity field, position included, as the copy constructor does.
        /// </summary>
        public Entity CopyFrom(Entity copy)
        {
            X = copy.X;
            Y = copy.Y;
            ID = copy.ID;
            Energy = copy.Energy;
            Rotation = copy.Rotation;
            VelocityX = copy.VelocityX;
            VelocityY = copy.VelocityY;

            return this;
        }
    }

    public class Missile : Entity
    {
        public Missile()
        {
        }

        public Missile(Missile copy) : base(copy)
        {
            Owner = copy.Owner;
            Type = copy.Type;
        }

        public int Owner { get; set; }
        public string Type { get; set; }

        /// <summary>
        /// Entity.CopyFrom copies position and the shared fields; returning this lets one instance
        /// be reused and chained.
        /// </summary>
        public Missile CopyFrom(Missile copy)
        {
            base.CopyFrom(copy);
            Owner = copy.Owner;
            Type = copy.Type;
            return this;
        }

        public bool DoMove()
        {
            // Within 0.1 of the origin (squared distance under 0.01) the missile is left
            // unchanged, and false tells callers it is gone.
            var sqdist = (X * X + Y * Y);
            if (sqdist < 0.01)
            {
                return false;
            }

            var sqspeed = VelocityX * VelocityX + VelocityY * VelocityY;
            // Above a speed of 0.05 the heading is kept and the length reset to
            // C.MISSILE_MAX_SPEED.
            if (sqspeed > 0.0025)
            {
                var heading = System.Math.Atan2(VelocityY, VelocityX);
                VelocityX = System.Math.Cos(heading) * C.MISSILE_MAX_SPEED;
                VelocityY = System.Math.Sin(heading) * C.MISSILE_MAX_SPEED;
            }


            // The pull grows with distance: at radius 0.5 the velocity loses 0.0005 along the
            // outward direction.
            var gravityAccel = System.Math.Sqrt(sqdist)/1000.0;
            var headingGrav = System.Math.Atan2(Y, X);

            VelocityX -= System.Math.Cos(headingGrav)*gravityAccel;
            VelocityY -= System.Math.Sin(headingGrav)*gravityAccel;

            X += VelocityX;
            Y += VelocityY;

            // Wrapping jumps exactly to the opposite edge, so an X of 1.02 becomes -1, not -0.98.
            if (X > 1) X = -1;
            if (X < -1) X = 1;
            if (Y > 1) Y = -1;
            if (Y < -1) Y = 1;

            if (Type == "NORMAL")
            {
                // Facing follows the velocity after gravity but before this tick's thrust.
                Rotation = C.rot(System.Math.Atan2(VelocityY, VelocityX));
            }

            // Below 10 energy there is no thrust and no cost; velocity shrinks by about 1% each
            // tick.
            if (Energy < 10)
            {
                VelocityX /= 1.01;
                VelocityY /= 1.01;
                return true;
            }

            if (Type == "MINE")
            {
                VelocityX += System.Math.Cos(Rotation)*0.0005;
                VelocityY += System.Math.Sin(Rotation)*0.0005;
                Energy -= 1;
                return true;
            }

            // Thrust scales with the energy left: NORMAL at 1000 drops to 950 and gains 0.00095
            // along Rotation, SEEKING ten times that; other types pay 50 without thrust.
            Energy -= 50;
            if (Type == "NORMAL")
            {
                VelocityX += System.Math.Cos(Rotation)*(Energy/1000000.0);
                VelocityY += System.Math.Sin(Rotation)*(Energy/1000000.0);
            } 
            else if (Type == "SEEKING")
            {
                VelocityX += System.Math.Cos(Rotation)*(Energy/100000.0);
                VelocityY += System.Math.Sin(Rotation)*(Energy/100000.0);
            }

            return true;
        }
    }

    public class PredictionMissile : Missile
    {
        public PredictionMissile(GameState.Decision toGet, Missile m) : base(m)
        {
            ToGet = toGet;
        }

        public GameState.Decision ToGet { get; private set; }

    }
}
