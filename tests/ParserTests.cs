/*
 * Checks TurnonmeParser.Parse on lines built by Lines. A full state fills YouID, You, Others in
 * their order, All with you included, and a single missile with its owner. A null line, or one
 * without a gamestate object, gives null.
 */
using System;
using System.Linq;
using Xunit;

namespace telvolia.Tests
{
    public class ParserTests
    {
        [Fact]
        public void ParsesMissilesOthersAndYou()
        {
            var line = Lines.State(Lines.Ship(3, 0.25, -0.5, 90, 700),
                Lines.Ship(4, 0.5, 0.5, 180) + "," + Lines.Ship(5, -0.5, 0.5, 0),
                Lines.Ship(9, 0.1, 0.2, 45, 950, ",\"owner\":4"));

            var state = TurnonmeParser.Parse(line);

            Assert.Equal(3, state.YouID);
            Assert.Equal(3, state.All.Count);
            Assert.Equal(new[] { 4, 5 }, state.Others.Select(p => p.ID));
            Assert.Equal(0.25, state.You.X);
            Assert.Equal(700, state.You.Energy);
            // The line gives rotation 90 in degrees, and the parser stores radians, so π/2 is
            // expected, compared to nine places.
            Assert.Equal(Math.PI / 2, state.You.Rotation, 9);
            var missile = Assert.Single(state.Missiles);
            Assert.Equal(9, missile.ID);
            Assert.Equal(4, missile.Owner);
            Assert.Equal(950, missile.Energy);
            Assert.Equal(0.2, missile.Y);
        }

        [Fact]
        public void GivesNullWithoutGamestate()
        {
            Assert.Null(TurnonmeParser.Parse(null));
            Assert.Null(TurnonmeParser.Parse("{\"hello\":{\"you\":1}}"));
        }
    }
}
