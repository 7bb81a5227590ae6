/*
 * Picks a decision by projecting fired missiles forward against the other players' predicted
 * positions and returning the fire or turn that leads to the first hit. Predictions persist across
 * calls. On each tick, PredictMissiles and PredictPlayers drop the consumed head, restart a list
 * when it drifts from the observed state, extend it to PRED_STEPS entries and discard ids that
 * have gone. stats holds energy readings for each other player and feeds the energy drain in
 * PredictPlayer.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace telvolia
{
	public class ZALVITRA_paxx : IPax
	{
		private int HUNT_STEPS;
		private Dictionary<int, List<double>> stats = new Dictionary<int, List<double>>();
		/// <summary>
		/// For each id, a list whose head is the current state, with each next node one step later;
		/// a null node marks where the projection ended.
		/// </summary>
		private Dictionary<int, LinkedList<Missile>> MissilePredictions = new Dictionary<int, LinkedList<Missile>>();
		private Dictionary<int, LinkedList<Player>> PlayerPredictions = new Dictionary<int, LinkedList<Player>>();
		private const int PRED_STEPS = 70;

		public ZALVITRA_paxx(int hsteps = 70)
		{
			HUNT_STEPS = hsteps;
		}

		private void PredictMissile(int id)
		{
			var prediction = MissilePredictions[id];
			while (prediction.Count < PRED_STEPS
				&& prediction.Last != null
				&& prediction.Last.Value != null)
			{
				var elem  = new Missile(prediction.Last.Value);
				// A failed move appends null, which stops further extension because the loop
				// requires a non-null last value.
				prediction.AddLast(elem.DoMove() ? elem : null);
			}
		}

		private void PredictMissiles(GameState gamestate)
		{
			gamestate.Missiles.ForEach(m =>
			{
				if(!MissilePredictions.ContainsKey(m.ID))
					MissilePredictions.Add(m.ID, new LinkedList<Missile>(new[] { m }));
				else
				{
					var prediction = MissilePredictions[m.ID];
					// One tick has passed, so the old head is dropped; if the new head disagrees
					// with the observed state, or is the null that ended the prediction, the
					// prediction restarts from the observation.
					if(prediction.Count > 0)
						prediction.RemoveFirst();
					if(prediction.First != null)
					{
						var dist = ExtM.SqDistTo(prediction.First.Value, m);
						if(dist > 0.00001)
						{
							prediction.Clear();
							prediction.AddLast(m);
						}
					}
				}
				PredictMissile(m.ID);
			});

			MissilePredictions.Keys
				.Where(p => gamestate.Missiles.All(q => q.ID != p))
				.ToList()
				.ForEach(q => MissilePredictions.Remove(q));
		}

		void PredictPlayer(int id)
		{
			var prediction = PlayerPredictions[id];
			while (prediction.Count < PRED_STEPS 
				&& prediction.Last != null
				&& prediction.Last.Value != null)
			{
				var elem = new Player(prediction.Last.Value);
				if(!elem.DoMove(false))
				{
					prediction.AddLast((Player)null);
					return;
				}
				if(stats.ContainsKey(id) && stats[id].Count > 2)
				{
					var divider = stats[id].Count;
					// Subtracts the average energy drop per reading at every predicted step:
					// readings 100, 98, 96 give (100 - 96) / 3, about 1.33. The trim then keeps
					// the five latest readings.
					elem.Energy -= (stats[id].First() - stats[id].Last()) / divider;
					while(stats[id].Count > 5)
						stats[id].RemoveAt(0);
					if(elem.Energy <= 0)
					{
						prediction.AddLast((Player)null);
						return;
					}
				}
				prediction.AddLast(elem);
			}
		}
		void PredictPlayers(GameState gamestate)
		{
			gamestate.All.ForEach(p =>
			{
				if(!PlayerPredictions.ContainsKey(p.ID))
					PlayerPredictions.Add(p.ID, new LinkedList<Player>(new[] { p }));
				else
				{
					var prediction = PlayerPredictions[p.ID];
					if(prediction.Count > 0)
						prediction.RemoveFirst();
					if(prediction.First != null)
					{
						var dist = ExtM.SqDistTo(prediction.First.Value, p);
						if(dist > 0.00001)
						{
							prediction.Clear();
							prediction.AddLast(p);
						}
					}
				}
				PredictPlayer(p.ID);
			});

			PlayerPredictions.Keys.Where(p => gamestate.All.All(q => q.ID != p)).ToList()
				.ForEach(q =>
				{
					Console.WriteLine("RM {0}", q);
					PlayerPredictions.Remove(q);
				});
		}

		void ClearState()
		{
			PlayerPredictions.Clear();
			MissilePredictions.Clear();
			stats.Clear();
		}


		public GameState.Decision PaxilonHydrochlorate(GameState gamestate)
		{
			// With no game, or with us missing from the players, all cached predictions are reset,
			// so a later game starts with none.
			if(gamestate == null || !gamestate.Players.ContainsKey(gamestate.YouID))
			{
				ClearState();
				return GameState.Decision.None;
			}

			foreach (Player p in gamestate.Others)
            {
                if (!stats.ContainsKey(p.ID))
                    stats.Add(p.ID, new List<double>());
                stats[p.ID].Add(p.Energy);
            }

			PredictMissiles(gamestate);
			PredictPlayers(gamestate);

			var you = new Player(gamestate.You);
			you.DoMove(false);
			you.Energy -= 1;

			// Candidate missiles: index 0 is fired now, and each loop iteration adds one more,
			// fired from a further adjusted copy of our state.
			var open = new List<Missile>(HUNT_STEPS * 2 + 1);
			open.Add(you.Decide(GameState.Decision.M, false));

			var enemies = gamestate.Others
				.Select(p => PlayerPredictions[p.ID].First)
				.Where(p => p != null)
				.ToList();

			// Enemy cursors start one step ahead, stay put where a prediction ends, and advance
			// once more per iteration.
			for (int i = 0; i < enemies.Count; i++)
                enemies[i] = enemies[i].Next != null && enemies[i].Next.Value != null ? enemies[i].Next : enemies[i];

			for(int i = 0; i < HUNT_STEPS * 2; i++)
            {
				for (int j = 0; j < open.Count; j++)
				{
					var sperm = open[j];
					if (!sperm.DoMove())
						continue;

					var hit = enemies.FirstOrDefault(p => ExtM.SqDistTo(sperm, p.Value) < 0.01);
					if(hit != null)
					{
						// The first candidate to hit decides: index 0 means fire now; otherwise
						// even indices return L and odd ones R. For example, candidate 1, added
						// after iteration 0, returns R.
						if(j == 0)
							return GameState.Decision.M;
						
						return j % 2 == 0 ? GameState.Decision.L : GameState.Decision.R;
					}
				}

				// Even iterations rotate, move and spend one energy; odd iterations only rotate,
				// using the negated index.
				if(i % 2 == 0)
				{
					you.Rotate(i, 1);
					you.DoMove(false);
					you.Energy--;
				}
				else
					you.Rotate(-i, 0);
				open.Add(you.Decide(GameState.Decision.M, false));

				for (int ij = 0; ij < enemies.Count; ij++)
					enemies[ij] = enemies[ij].Next != null && enemies[ij].Next.Value != null ? enemies[ij].Next : enemies[ij];
			}

			// No candidate reached an enemy within HUNT_STEPS * 2 steps.
			return GameState.Decision.None;
		}

		public string Name
		{
			get
			{
				return "paxx" + this.HUNT_STEPS;
			}
		}
	}
}
