/*
 * Shared tuning constants for speed, energy costs, missile damage and the sun radius, plus an
 * angle wrapper and one shared random generator that the simulation draws from.
 */
using Redzen.Numerics;
using System;

namespace telvolia
{
    public static class C
    {
        public const double MISSILE_MAX_SPEED = 0.05;
        /// <summary>
        /// Equals MISSILE_MAX_SPEED squared, 0.05 × 0.05.
        /// </summary>
        public const double MISSILE_MAX_SPEED_SQ = 0.0025000000000000005;
        public const int ACCELERATION_COST = 2;
        public const double ACCELERATION_FORCE = 0.001;
        public const int MISSILE_COST = 10;
        public const int SEEKING_MISSILE_COST = 15;
        public const int MINE_COST = 20;
        public const int MISSILE_DAMAGE = 50;
        public const int ROTATE_COST = 1;
        public const double ROTATE_AMOUNT = 10;
        public const double DEG2RAD = 0.017453292519943295;
        /// <summary>
        /// ROTATE_AMOUNT times DEG2RAD, so one turn step is 10 degrees in radians.
        /// </summary>
        public const double ROTATE_AMOUNT_RAD = 0.17453292519943295;
        public const int START_ENERGY = 1000;
        public const double SUN_RADIUS = 0.1;
        public const double SUN_RADIUS_SQ = 0.010000000000000002;
        /// <summary>
        /// Wraps an angle into 0..2π by adding or subtracting whole turns. For example, -0.5
        /// becomes about 5.783. Exactly 2π is kept as is, because the test is strict.
        /// </summary>
        public static double rot(double ang)
        {
            while (ang < 0)
                ang += (2 * Math.PI);
            while (ang > (2 * Math.PI))
                ang -= (2 * Math.PI);
            return ang;
        }
        /// <summary>
        /// One generator for the whole process; GameState draws the opponent action table from it.
        /// </summary>
        public static XorShiftRandom RNG = new Redzen.Numerics.XorShiftRandom();
    }
}
