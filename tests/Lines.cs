using System.Globalization;

namespace telvolia.Tests
{
    /// <summary>
    /// Builds server lines as the game's server sends them.
    /// </summary>
    static class Lines
    {
        public static string Ship(int id, double x, double y, int rotation, int energy = 1000, string extra = "")
        {
            return string.Format(CultureInfo.InvariantCulture,
                "{{\"id\":{0},\"x\":{1},\"y\":{2},\"rotation\":{3},\"energy\":{4},\"velocityX\":0,\"velocityY\":0{5}}}",
                id, x, y, rotation, energy, extra);
        }

        public static string State(string you, string others, string missiles = "")
        {
            return "{\"gamestate\":{\"missiles\":[" + missiles + "],\"others\":[" + others + "],\"you\":" + you + "}}";
        }

        /// <summary>
        /// You (id 1) at (-0.5, -0.6) facing along x, an enemy (id 2) 0.3 straight ahead.
        /// </summary>
        public static readonly string TargetAhead = State(Ship(1, -0.5, -0.6, 0), Ship(2, -0.2, -0.6, 180));
    }
}
