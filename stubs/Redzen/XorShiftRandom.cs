// Stand-in for the Redzen package's XorShiftRandom, which the package registry does not serve:
// only the members that telvolia calls, a xorshift generator seeded from the clock.
using System;

namespace Redzen.Numerics
{
    public class XorShiftRandom
    {
        ulong _state;

        public XorShiftRandom()
        {
            _state = (ulong)DateTime.UtcNow.Ticks | 1;
        }

        /// <summary>
        /// Steps the xorshift state and returns its top 53 bits as a value in [0, 1).
        /// </summary>
        public double NextDouble()
        {
            _state ^= _state << 13;
            _state ^= _state >> 7;
            _state ^= _state << 17;
            return (_state >> 11) * (1.0 / (1UL << 53));
        }
    }
}
