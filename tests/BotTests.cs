/*
 * Runs each bot against server lines built by Lines and parsed by TurnonmeParser. Every bot in
 * Roster must answer a state with an enemy ahead with some decision, and must answer a null state
 * with None. The three in Trackers must still answer after a first state that primes what they
 * remember. Aggis is checked through Think, ZALVITRA_pax for the turn it picks, and Aggis.Future
 * for a missile forecast longer than one step.
 */
using System.Collections.Generic;
using Xunit;

namespace telvolia.Tests
{
    public class BotTests
    {
        public static IEnumerable<object[]> Roster()
        {
            yield return new object[] { new ZALVITRA_pax(70) };
            yield return new object[] { new ZALVITRA_paxx(70) };
            yield return new object[] { new ZALVITRA_Holistic() };
            yield return new object[] { new ZALVITRA_Pred() };
            yield return new object[] { new ZALVITRA_Hydro() };
            yield return new object[] { new ZALVITRA_Idgaf() };
            yield return new object[] { new ZALVITRA_foo() };
            yield return new object[] { new ZALVITRA_igor() };
            yield return new object[] { new ZALVITRA_zefix() };
            yield return new object[] { new shaddressive() };
        }

        [Theory]
        [MemberData(nameof(Roster))]
        public void BotAnswersAStateAndNoneForNull(object bot)
        {
            // The roster yields plain objects, so a bot that does not implement IPax fails here
            // with an invalid cast rather than at compile time.
            var pax = (IPax)bot;

            Assert.NotEqual(GameState.Decision.None, pax.PaxilonHydrochlorate(TurnonmeParser.Parse(Lines.TargetAhead)));
            Assert.Equal(GameState.Decision.None, pax.PaxilonHydrochlorate(null));
        }

        public static IEnumerable<object[]> Trackers()
        {
            yield return new object[] { new ZALVITRA_pax(70) };
            yield return new object[] { new ZALVITRA_paxx(70) };
            yield return new object[] { new ZALVITRA_Pred() };
        }

        [Theory]
        [MemberData(nameof(Trackers))]
        public void BotKeepsTrackOfAnEnemyThatOutlivesItsForecast(object bot)
        {
            var pax = (IPax)bot;
            // The enemy's forecast ends in the sun, but the server still has it next tick.
            pax.PaxilonHydrochlorate(TurnonmeParser.Parse(Lines.State(Lines.Ship(1, -0.5, -0.6, 0), Lines.Ship(2, 0.05, 0, 180))));

            Assert.NotEqual(GameState.Decision.None, pax.PaxilonHydrochlorate(TurnonmeParser.Parse(Lines.TargetAhead)));
        }

        [Fact]
        public void AggisThinksOfAMove()
        {
            Assert.NotEqual(GameState.Decision.None, new Aggis().Think(TurnonmeParser.Parse(Lines.TargetAhead)));
            Assert.Equal(GameState.Decision.None, new Aggis().Think(null));
        }

        /// <summary>
        /// You sit at (-0.5, -0.5) facing 45 degrees. A target at (-0.5, 0.5) lies at 90 degrees,
        /// above the heading, so R is expected, the turn that RulesTests shows raising Rotation. A
        /// target at (0.5, -0.5) lies at 0 degrees, below the heading, so L is expected.
        /// </summary>
        [Theory]
        [InlineData(-0.5, 0.5, GameState.Decision.R)]
        [InlineData(0.5, -0.5, GameState.Decision.L)]
        public void PaxTurnsTowardTheTarget(double x, double y, GameState.Decision expected)
        {
            var state = TurnonmeParser.Parse(Lines.State(Lines.Ship(1, -0.5, -0.5, 45), Lines.Ship(2, x, y, 0)));

            Assert.Equal(expected, new ZALVITRA_pax(70).PaxilonHydrochlorate(state));
        }

        [Fact]
        public void ForecastFollowsAMissilePastItsFirstStep()
        {
            var state = TurnonmeParser.Parse(Lines.State(Lines.Ship(1, -0.5, -0.6, 0), Lines.Ship(2, 0.5, 0.5, 180),
                Lines.Ship(7, -0.8, 0.6, 0, 1000, ",\"owner\":2")));

            // Missiles is indexed by missile ID, here 7, and each entry is a linked list of
            // forecast steps walked through First and Next.
            var missile = new Aggis.Future(state, 10).Missiles[7].First;

            Assert.NotNull(missile.Next);
            Assert.NotNull(missile.Next.Next);
            // The line gives the missile zero velocity, so the rise in X between these two later
            // steps comes from the forecast's own motion, not from a parsed speed.
            Assert.True(missile.Next.Next.Value.X > missile.Next.Value.X);
        }
    }
}
