/*
 * Weapon state and its per-step movement: every type shares the sun check, speed cap, gravity and
 * edge wrap, then steering and thrust depend on Type.
 */
using System;

namespace telvolia
{
    public class Weapon : Entity {
		public int Owner { get; set; }
		public string Type { get; set; }

		public Weapon() { }
		public Weapon(Weapon copy) : base(copy)
		{
			Owner = copy.Owner;
		}
		public Weapon CopyFrom(Weapon copy)
		{
			base.CopyFrom(copy);
			Owner = copy.Owner;
			return this;
		}

		public bool DoMove()
		{
			double distSq = X * X + Y * Y;
			if (distSq < C.SUN_RADIUS_SQ) { return false; }

			double velSq = VelocityX * VelocityX + VelocityY * VelocityY;
			double angle;
			// The cap is applied before gravity and thrust, so a step can end above it.
			if (velSq > C.MISSILE_MAX_SPEED_SQ)
			{
				angle = Math.Atan2(VelocityY, VelocityX);
				VelocityX = Math.Cos(angle) * C.MISSILE_MAX_SPEED;
				VelocityY = Math.Sin(angle) * C.MISSILE_MAX_SPEED;
			}

			// Gravity uses a fixed divisor of 1000 instead of the weapon's energy.
			var dist = Math.Sqrt(distSq) / 1000;
			angle = Math.Atan2(Y, X);
			VelocityX -= Math.Cos(angle) * dist;
			VelocityY -= Math.Sin(angle) * dist;

			X += VelocityX;
			Y += VelocityY;

			if (X > 1.0) X = -1.0;
			if (X < -1.0) X = 1.0;
			if (Y > 1.0) Y = -1.0;
			if (Y < -1.0) Y = 1.0;

			if (Type == "NORMAL")
			{
				Rotation = C.rot(Math.Atan2(VelocityY, VelocityX));
			}

			// Below 10 energy the weapon only coasts, slowing by 1 % per step.
			if (Energy < 10)
			{
				VelocityX /= 1.01;
				VelocityY /= 1.01;
				return true;
			}
			else
			{
				if (Type == "MINE")
				{
					VelocityX += Math.Cos(Rotation) * 0.0005;
					VelocityY += Math.Sin(Rotation) * 0.0005;
					Energy -= 1;
					return true;
				}

				// Thrust scales with remaining energy: a NORMAL missile starting at 1000 pushes
				// 0.00095 on its first step and runs dry after 20 steps.
				Energy -= 50;
				if (Type == "NORMAL")
				{
					VelocityX += Math.Cos(Rotation) * (Energy / 1e6);
					VelocityY += Math.Sin(Rotation) * (Energy / 1e6);
				}
				else if (Type == "SEEKING")
				{
					VelocityX += Math.Cos(Rotation) * (Energy / 1e5);
					VelocityY += Math.Sin(Rotation) * (Energy / 1e5);
				}
				return true;
			}
		}
	}
}
