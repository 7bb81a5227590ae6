/*
 * Contract for a named bot that chooses a Decision from a GameState.
 */
using static telvolia.GameState;

namespace telvolia
{
    interface IPax
    {
        Decision PaxilonHydrochlorate(GameState gamestate);
        string Name { get; }
    }
}
