/*
 * A ship whose Energy serves as both health and fuel. DoMove pulls it toward the origin, clamps
 * its velocity and wraps it across the board edges. Decide applies one action, charges for it and
 * may return a new missile. Missile ids come from a counter kept by each Player.
 */
using System;
using System.Collections.Generic;

namespace telvolia
{
    public class Player : Entity
    {
        public int Score { get; set; }
        public List<int> HitBy { get; set; }
        /// <summary>
        /// The first missile id is int.MinValue + 1. The counter is not copied, so a copied player
        /// restarts it.
        /// </summary>
        int lastMissileId = int.MinValue;

        public Player()
        {
        }

        /// <summary>
        /// Besides the base copy, only Score is carried over; HitBy and the missile counter are
        /// not.
        /// </summary>
        public Player(Player copy) : base(copy)
        {
            Score = copy.Score;
        }

        public Player CopyFrom(Player copy)
        {
            base.CopyFrom(copy);
            Score = copy.Score;
            return this;
        }

        public override string ToString()
        {
            return string.Format("{0}: {1}\t{2:0.00},{3:0.00}", ID, Energy, X, Y);
        }

        /// <summary>
        /// Charges a flat cost whatever the step count. Each step adds 10 degrees, so 3 steps turn
        /// 30 degrees and -1 turns back 10.
        /// </summary>
        public void Rotate(int steps, int costsEnergyForSteps = C.ROTATE_COST)
        {
            this.Energy -= costsEnergyForSteps;
            this.Rotation = C.rot(Rotation + C.ROTATE_AMOUNT_RAD * steps);
        }

        /// <summary>
        /// Used by Decide; amount is in radians.
        /// </summary>
        void Rotate(double amount, bool costsEnergy = true)
        {
            if (costsEnergy)
                Energy -= C.ROTATE_COST;
            this.Rotation = C.rot(Rotation + amount);
        }

        /// <summary>
        /// Returns false without moving when energy is below 1. Inside the sun radius it also
        /// zeroes energy and returns false.
        /// </summary>
        public bool DoMove(bool costsEnergy = false)
        {
            if (Energy < 1)
                return false;

            // The pull toward the origin has size distance / Energy, so less energy means a
            // stronger pull. For example, at (0.5, 0) with 1000 energy, VelocityX drops by 0.0005.
            var rot = Math.Atan2(Y, X);
            var sqd = X * X + Y * Y;
            if (sqd < C.SUN_RADIUS_SQ)
            {
                Energy = 0;
                return false;
            }
            var distance = Math.Sqrt(sqd);

            var vel = distance / Energy;
            VelocityX -= Math.Cos(rot) * vel;
            VelocityY -= Math.Sin(rot) * vel;

            // Each axis is clamped on its own, so diagonal speed can reach about 0.0707.
            if (VelocityX > C.MISSILE_MAX_SPEED)
                VelocityX = C.MISSILE_MAX_SPEED;
            if (VelocityY > C.MISSILE_MAX_SPEED)
                VelocityY = C.MISSILE_MAX_SPEED;
            if (VelocityX < -C.MISSILE_MAX_SPEED)
                VelocityX = -C.MISSILE_MAX_SPEED;
            if (VelocityY < -C.MISSILE_MAX_SPEED)
                VelocityY = -C.MISSILE_MAX_SPEED;
            X = X + VelocityX;
            Y = Y + VelocityY;

            // Leaving past one edge puts the ship on the opposite edge and drops the overshoot, so
            // X 1.03 becomes -1.
            if (X > 1)
                X = -1;
            if (Y > 1)
                Y = -1;

            if (X < -1)
                X = 1;
            if (Y < -1)
                Y = 1;
            if (costsEnergy)
                Energy -= 1;

            return true;
        }

        /// <summary>
        /// With costsEnergy false, no action charges energy.
        /// </summary>
        public Missile Decide(GameState.Decision decision, bool costsEnergy = true)
        {
            switch (decision)
            {
                case GameState.Decision.None:
                    return null;
                case GameState.Decision.A:
                    VelocityX += Math.Cos(Rotation) * C.ACCELERATION_FORCE;
                    VelocityY += Math.Sin(Rotation) * C.ACCELERATION_FORCE;
                    if (costsEnergy)
                        Energy -= C.ACCELERATION_COST;
                    return null;
                case GameState.Decision.L:
                    Rotate(-C.ROTATE_AMOUNT_RAD, costsEnergy);
                    return null;
                case GameState.Decision.R:
                    Rotate(+C.ROTATE_AMOUNT_RAD, costsEnergy);
                    return null;
                case GameState.Decision.Mine:
                    if (costsEnergy)
                    {
                        Energy -= C.MINE_COST;
                    }
                    // In this initializer, the right-hand X, Y and Rotation are the player's own.
                    // The mine starts at the player, faces away from the origin, moves at 0.005
                    // along the player's heading and carries 5000 energy.
                    return new Missile()
                    {
                        ID = ++lastMissileId,
                        X = X,
                        Y = Y,
                        Rotation = Math.Atan2(Y,X),
                        Owner = ID,
                        Type = "MINE",
                        VelocityX = Math.Cos(Rotation) * 0.005,
                        VelocityY = Math.Sin(Rotation) * 0.005,
                        Energy = 5 * 1000,
                    };
                case GameState.Decision.M:
                    if (costsEnergy)
                    {
                        Energy -= C.MISSILE_COST;
                    }
                    // A normal missile flies at full max speed along the player's heading and
                    // carries 1000 energy.
                    return new Missile()
                    {
                        ID = ++lastMissileId,
                        X = X,
                        Y = Y,
                        Rotation = Rotation,
                        Owner = ID,
                        Type = "NORMAL",
                        VelocityX = Math.Cos(Rotation) * C.MISSILE_MAX_SPEED,
                        VelocityY = Math.Sin(Rotation) * C.MISSILE_MAX_SPEED,
                        Energy = 1000,
                    };
                default:
                    return null;
            }
        }
    }
}
