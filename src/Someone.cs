/*
 * Ship state on top of Entity: score, IDs of missiles that hit it, and the per-step rules for
 * moving, turning and launching weapons. DoMove and Decide change the object they are called on.
 */
using System;
using System.Collections.Generic;

namespace telvolia
{
    public class Someone : Entity {
		public int Score { get; set; }
		public List<int> HitBy { get; set; }

		public Someone() { }
		/// <summary>
		/// Copies Score on top of the base state; HitBy is not copied.
		/// </summary>
		public Someone(Someone copy) : base(copy)
		{
			Score = copy.Score;
		}
		public Someone CopyFrom(Someone copy)
		{
			base.CopyFrom(copy);
			Score = copy.Score;
			return this;
		}

		public override string ToString()
		{
			return string.Format(
				"{0}: {1}\t{2:0.00},{3:0.00}",
				ID,
				Energy,
				X,
				Y
			);
		}

		/// <summary>
		/// The cost is charged once whatever steps is; e.g. steps = 3 turns by three times
		/// ROTATE_AMOUNT_RAD for one cost.
		/// </summary>
		public void Rotate(int steps, int costsEnergyForSteps = C.ROTATE_COST)
		{
			Energy -= costsEnergyForSteps;
			Rotation = C.rot(Rotation + C.ROTATE_AMOUNT_RAD * steps);
		}
		private void Rotate(double amount, bool costsEnergy = true)
		{
			if (costsEnergy) Energy -= C.ROTATE_COST;
			Rotation = C.rot(Rotation + amount);
		}

		public bool DoMove(bool costsEnergy = false)
		{
			// Gravity toward the origin has strength distance divided by Energy; e.g. at distance
			// 0.5 with energy 1000 the pull is 0.0005.
			if (Energy < 1) { return false; }

			double angle = Math.Atan2(Y, X);
			double distSq = X * X + Y * Y;
			// Entering the sun radius drains all energy and stops the move.
			if (distSq < C.SUN_RADIUS_SQ) { Energy = 0; return false; }
			var dist = Math.Sqrt(distSq) / Energy;

			VelocityX -= Math.Cos(angle) * dist;
			VelocityY -= Math.Sin(angle) * dist;
			// Speed is capped on each axis separately, not by magnitude.
			if (VelocityX > C.MISSILE_MAX_SPEED) VelocityX = C.MISSILE_MAX_SPEED;
			if (VelocityY > C.MISSILE_MAX_SPEED) VelocityY = C.MISSILE_MAX_SPEED;
			if (VelocityX < -C.MISSILE_MAX_SPEED) VelocityX = -C.MISSILE_MAX_SPEED;
			if (VelocityY < -C.MISSILE_MAX_SPEED) VelocityY = -C.MISSILE_MAX_SPEED;

			X += VelocityX;
			Y += VelocityY;
			// Leaving the square from -1 to 1 puts the ship on the opposite edge.
			if (X > 1.0) X = -1.0;
			if (Y > 1.0) Y = -1.0;
			if (X < -1.0) X = 1.0;
			if (Y < -1.0) Y = 1.0;

			if (costsEnergy) Energy -= 1;

			return true;
		}

		/// <summary>
		/// Per-object counter for weapon IDs; the first weapon gets int.MinValue + 1, and objects
		/// made by the shown constructors start again from there.
		/// </summary>
		private int lastMissileId = int.MinValue;

		public Weapon Decide(GameState.Decision decision, bool costsEnergy = true)
		{
			switch (decision)
			{
				case GameState.Decision.None:
					return null; // z.B. energie=0 und kein missile
				case GameState.Decision.A:
					VelocityX += Math.Cos(Rotation) * C.ACCELERATION_FORCE;
					VelocityY += Math.Sin(Rotation) * C.ACCELERATION_FORCE;
					if (costsEnergy) Energy -= C.ACCELERATION_COST;
					return null;
				case GameState.Decision.L:
					Rotate(-C.ROTATE_AMOUNT_RAD, costsEnergy);
					return null;
				case GameState.Decision.R:
					Rotate( C.ROTATE_AMOUNT_RAD, costsEnergy);
					return null;
				// A mine starts at the ship, facing away from the origin, drifting slowly along
				// the ship's heading.
				case GameState.Decision.Mine:
					if (costsEnergy) Energy -= C.MINE_COST;
					var mine = new Weapon();
					mine.ID = ++lastMissileId;
					mine.X = X;
					mine.Y = Y;
					mine.Rotation = Math.Atan2(Y, X);
					mine.Owner = ID;
					mine.Type = "MINE";
					mine.VelocityX = Math.Cos(Rotation) * 0.005;
					mine.VelocityY = Math.Sin(Rotation) * 0.005;
					mine.Energy = 5000;
					return mine;
				// A missile leaves at full missile speed along the heading, with 1000 energy.
				case GameState.Decision.M:
					if (costsEnergy) Energy -= C.MISSILE_COST;
					var missile = new Weapon();
					missile.ID = ++lastMissileId;
					missile.X = X;
					missile.Y = Y;
					missile.Rotation = Rotation;
					missile.Owner = ID;
					missile.Type = "NORMAL";
					missile.VelocityX = Math.Cos(Rotation) * C.MISSILE_MAX_SPEED;
					missile.VelocityY = Math.Sin(Rotation) * C.MISSILE_MAX_SPEED;
					missile.Energy = 1000;
					return missile;
				default:
					return null;
			}
		}
    }
}
