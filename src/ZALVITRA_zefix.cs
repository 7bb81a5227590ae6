/*
 * Delegates to ZALVITRA_Hydro when more than one other player has energy above 3, and otherwise to
 * ZALVITRA_pax built with 70; a null game yields None.
 */
using System;
using System.Linq;

namespace telvolia
{
	public class ZALVITRA_zefix : IPax
	{
		private ZALVITRA_pax p = new ZALVITRA_pax(70);
		private ZALVITRA_Hydro h = new ZALVITRA_Hydro();
		
		public GameState.Decision PaxilonHydrochlorate(GameState gamestate)
		{
			if (gamestate == null)
				return GameState.Decision.None;

			if (gamestate.Others.Count(q => q.Energy > 3) > 1)
				return h.PaxilonHydrochlorate(gamestate);
			else
				return p.PaxilonHydrochlorate(gamestate);
		}

		public string Name
		{
			get
			{
				return "zefix";
			}
		}
	}
}
