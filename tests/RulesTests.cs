/*
 * Drives Player, Missile, C and Pos directly, with no parsing. It checks each decision's effect on
 * rotation, velocity and energy, the pull of the sun, edge wrapping, death in the sun, the missile
 * speed cap and burn, and the angle and distance helpers.
 */
using System;
using Xunit;

namespace telvolia.Tests
{
    public class RulesTests
    {
        static Player Ship(double x = -0.5, double y = -0.5, double rotation = 0)
        {
            return new Player { ID = 3, X = x, Y = y, Rotation = rotation, Energy = 1000 };
        }

        [Fact]
        public void DecisionsTurnThrustAndFireAtTheirCosts()
        {
            var ship = Ship();
            Assert.Null(ship.Decide(GameState.Decision.L));
            // Turning left from 0 gives a negative angle, which is raised by a full turn.
            Assert.Equal(2 * Math.PI - C.ROTATE_AMOUNT_RAD, ship.Rotation, 9);
            Assert.Null(ship.Decide(GameState.Decision.R));
            // C.rot leaves a full turn as it is.
            Assert.Equal(2 * Math.PI, ship.Rotation, 9);
            Assert.Null(ship.Decide(GameState.Decision.A));
            Assert.Equal(C.ACCELERATION_FORCE, ship.VelocityX, 9);
            Assert.Equal(1000 - 2 * C.ROTATE_COST - C.ACCELERATION_COST, ship.Energy);

            var missile = ship.Decide(GameState.Decision.M);
            Assert.Equal(3, missile.Owner);
            // The missile's X speed equals the cap exactly, even though the ship already moves at
            // ACCELERATION_FORCE along X.
            Assert.Equal(C.MISSILE_MAX_SPEED, missile.VelocityX, 9);
            var mine = ship.Decide(GameState.Decision.Mine);
            Assert.Equal("MINE", mine.Type);
            Assert.NotEqual(missile.ID, mine.ID);
            Assert.Equal(1000 - 2 * C.ROTATE_COST - C.ACCELERATION_COST - C.MISSILE_COST - C.MINE_COST, ship.Energy);

            // Rotate charges once for all its steps.
            ship.Rotate(3);
            // 2π plus three steps passes a full turn, so the result comes back to 3 ×
            // ROTATE_AMOUNT_RAD.
            Assert.Equal(3 * C.ROTATE_AMOUNT_RAD, ship.Rotation, 9);
            Assert.Equal(1000 - 3 * C.ROTATE_COST - C.ACCELERATION_COST - C.MISSILE_COST - C.MINE_COST, ship.Energy);
        }

        [Fact]
        public void ShipsFallTowardTheSunWrapAtEdgesAndDieInIt()
        {
            var ship = Ship(0.5, 0);
            // At rest at (0.5, 0), the ship moves 0.5/1000 toward the sun at the origin in one
            // step, and the step taken with true costs 1 energy.
            Assert.True(ship.DoMove(true));
            Assert.Equal(0.5 - 0.5 / 1000, ship.X, 9);
            Assert.Equal(999, ship.Energy);

            // 0.99 + 0.05 = 1.04 passes the edge at 1, and the ship comes back at exactly -1, not
            // at 1.04 - 2 = -0.96.
            var edge = Ship(0.99, 0.5);
            edge.VelocityX = 0.05;
            Assert.True(edge.DoMove());
            Assert.Equal(-1, edge.X);

            // Within 0.05 of the sun the move fails and energy drops to 0; a dead ship keeps
            // failing.
            var sunk = Ship(0.05, 0);
            Assert.False(sunk.DoMove());
            Assert.Equal(0, sunk.Energy);
            Assert.False(sunk.DoMove());
        }

        [Fact]
        public void MissilesKeepTheirSpeedCapAndBurnOutInTheSun()
        {
            // A speed of 0.06 is held to about 0.05 a step, and each step burns 50 energy.
            var missile = new Missile { X = -0.5, Y = -0.5, VelocityX = 0.06, Energy = 1000, Type = "NORMAL" };
            Assert.True(missile.DoMove());
            Assert.InRange(missile.X, -0.5 + 0.05, -0.5 + 0.052);
            Assert.Equal(950, missile.Energy);

            Assert.False(new Missile { X = 0.05, Y = 0, Energy = 1000 }.DoMove());
        }

        [Fact]
        public void AnglesAndDistances()
        {
            Assert.Equal(1.5 * Math.PI, C.rot(-Math.PI / 2), 9);
            Assert.Equal(Math.PI / 2, C.rot(2.5 * Math.PI), 9);
            Assert.Equal(0.25, new Pos { X = 0.5 }.SqDistTo(new Pos()), 9);
            // A null target gives the fixed 666 rather than throwing.
            Assert.Equal(666, new Pos().SqDistTo(null));
        }
    }
}
