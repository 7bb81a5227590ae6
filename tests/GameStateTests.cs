using System.Linq;
using Xunit;

namespace telvolia.Tests
{
    public class GameStateTests
    {
        [Fact]
        public void TickOnACopyMovesMissilesHitsAndActs()
        {
            // Your missile 7 sits on ship 2; you fire.
            var parsed = TurnonmeParser.Parse(Lines.State(Lines.Ship(1, -0.5, -0.6, 0),
                Lines.Ship(2, 0.5, 0.5, 180), Lines.Ship(7, 0.5, 0.5, 0, 1000, ",\"owner\":1")));
            var state = new GameState(parsed);

            state.Tick(GameState.Decision.M);

            // You act in the loop over All and once more after it: each time 1 to move, 10 to fire.
            Assert.Equal(1000 + C.MISSILE_DAMAGE - 2 * (1 + C.MISSILE_COST), state.You.Energy);
            Assert.DoesNotContain(state.Missiles, m => m.ID == 7);
            Assert.Equal(2, state.Missiles.Count(m => m.Owner == 1 && m.Type == "NORMAL"));
            Assert.InRange(state.Players[2].Energy, 1000 - C.MISSILE_DAMAGE - 1 - C.MISSILE_COST, 1000 - C.MISSILE_DAMAGE - 1);
            // The copy shares nothing with the parsed state.
            Assert.Equal(1000, parsed.You.Energy);
            Assert.Equal(-0.5, parsed.You.X);
            Assert.Single(parsed.Missiles);
        }

        [Fact]
        public void TickTakesYouBeforeTheOthers()
        {
            var state = TurnonmeParser.Parse("{\"gamestate\":{\"you\":" + Lines.Ship(1, -0.5, -0.6, 0)
                + ",\"others\":[" + Lines.Ship(2, 0.5, 0.5, 180) + "],\"missiles\":[]}}");

            state.Tick(GameState.Decision.None);

            Assert.True(state.Players[2].Energy < 1000);
        }
    }
}
