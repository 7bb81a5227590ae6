/*
 * A Weapon that also carries a decision in ToGet.
 */
namespace telvolia
{
    public class PredictionWeapon : Weapon {
		public GameState.Decision ToGet { get; private set; }
		public PredictionWeapon(GameState.Decision toGet, Weapon m) : base(m)
		{
			ToGet = toGet;
		}
	}
}
