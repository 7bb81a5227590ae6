/*
 * Chooses the own player's next decision by scoring a fixed set of candidate plans against a
 * forecast of the game. PredictiveGameState wraps an Aggis.Future forecast that keeps, per id, a
 * linked list of predicted missile or player states, one node per step. Each plan is replayed on a
 * copy of the player within a 42 ms budget. Hits on other players add damage and hits taken
 * subtract it, and the first decision of the best plan is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace telvolia
{
	public partial class ZALVITRA_Idgaf : IPax
	{
		public GameState.Decision PaxilonHydrochlorate(GameState gamestate)
		{
			if (gamestate == null) return GameState.Decision.None;
			DateTime timer = DateTime.Now;
			PredictiveGameState current = new PredictiveGameState(gamestate, 321, null);
			var open = new Queue<LinkedList<GameState.Decision>>();
			double energy = 0.0;
			var result = GameState.Decision.None;

			Player you = gamestate.You;
			if (!you.DoMove(false)) return GameState.Decision.None;

			// Copies the prefix before appending the last decision, so later growth of lline,
			// aline and rline leaves queued plans unchanged.
			var enq = new Action<IEnumerable<GameState.Decision>, GameState.Decision>(
				(q, p) =>
				{ var c = new LinkedList<GameState.Decision>(q); c.AddLast(p); open.Enqueue(c); });
			// Keeps the head node of each forecast list; following Next walks that object's
			// predicted states step by step.
			var Missiles = current.Missiles.Where(q => q.Value.First.Value.Owner != you.ID).Select(q => q.Value.First)
				.ToArray();
			var Players = current.All.Where(q => q.Value.First.Value.ID != you.ID).Select(q => q.Value.First).ToArray();

			enq(new[] { GameState.Decision.M }, GameState.Decision.M);
			// A new Decision[1] holds the enum's default value, so this plan is that value
			// followed by M.
			enq(new GameState.Decision[1], GameState.Decision.M);
			enq(new[] { GameState.Decision.A }, GameState.Decision.M);
			enq(new[] { GameState.Decision.A, GameState.Decision.A }, GameState.Decision.M);

			var lline = new LinkedList<GameState.Decision>();
			var aline = new LinkedList<GameState.Decision>();
			var rline = new LinkedList<GameState.Decision>();
			// Queues L, A and R runs of length 1 to 22, each ending in M; for example, t = 2
			// queues L,L,M.
			for (int t = 1; t < 23; t++)
			{
				lline.AddLast(GameState.Decision.L);
				aline.AddLast(GameState.Decision.A);
				rline.AddLast(GameState.Decision.R);
				enq(lline, GameState.Decision.M);
				enq(aline, GameState.Decision.M);
				enq(rline, GameState.Decision.M);
			}

			// Loops until 42 ms have passed, even after the queue is empty; plans still queued at
			// that point are not scored.
			do
			{
				if (open.Count > 0)
				{
					var moves = new LinkedList<Missile>();
					var p = new Player(you);
					p.HitBy = new List<int>();
					var LMS = Missiles.ToArray();
					var APL = Players.ToArray();
					var plist = open.Dequeue();
					var pmove = plist.First;
					for (int t = 0; t < current.PredictionSteps; t++)
					{
						var m = moves.First;
						while (m != null)
						{
							m.Value.DoMove();
							var target = APL.FirstOrDefault((q) => ExtM.SqDistTo(q.Value, m.Value) < C.SUN_RADIUS_SQ);
							if (target != null)
							{
								// Earlier hits score more: with 321 steps a hit at t = 0 adds
								// 1.0001 times the damage and one at t = 160 about half.
								p.Energy +=
									(int) (C.MISSILE_DAMAGE * (1.0001 - (double)t / current.PredictionSteps));
								var removed = m;
								m = m.Next;
								removed.List.Remove(removed);
							}
							else m = m.Next;
						}
						if (pmove != null)
						{
							var move = p.Decide(pmove.Value, true);
							if (move != null) moves.AddLast(move);
							pmove = pmove.Next;
						}

						if (!p.DoMove(true)) break;
						for (var i = 0; i < LMS.Length; i++)
						{
							var z = LMS[i];
							if (z != null && z.Value != null)
							{
								var missile = z.Value;
								
								if (ExtM.SqDistTo(missile, p) < C.SUN_RADIUS_SQ)
								{
									p.Energy -= C.MISSILE_DAMAGE;
									LMS[i] = null;
								}
								else LMS[i] = z.Next;
							}
						}
						for (var i = 0; i < APL.Length; i++)
							if (APL[i].Value != null)
								APL[i] = APL[i].Next;
					}

					// A tie keeps the earlier plan, and if no plan scores above 0 the result stays
					// None.
					if (p.Energy > energy)
					{
						energy = p.Energy;
						result = plist.First.Value;
					}
				}
			} while ((DateTime.Now - timer).TotalMilliseconds < 42);
			return result;
		}

		public string Name => "idgaf";

		private partial class PredictiveGameState
		{
			public int PredictionSteps { get; private set; }
			public Dictionary<int, LinkedList<Missile>> Missiles { get; set; }
			public Dictionary<int, LinkedList<Player>> All { get; set; }
			public int Time { get; private set; }
			/// <summary>
			/// Takes the forecast of Aggis.Future built with the same three arguments.
			/// </summary>
			public PredictiveGameState(GameState state, int predictionSteps, LinkedList<GameState.Decision> plan)
			{
				var future = new Aggis.Future(state, predictionSteps, plan);
				PredictionSteps = future.PredictionSteps;
				Missiles = future.Missiles;
				All = future.All;
			}

			public int Slot(int t)
			{
				// Wraps a step offset into the forecast length; for example, Time 0 and t = 325
				// with 321 steps give 4.
				return (Time + t)%PredictionSteps;
			}
		}

	}
}
