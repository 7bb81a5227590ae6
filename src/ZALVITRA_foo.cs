/*
 * Chooses the next decision by simulating candidate decision sequences against forecast missile
 * and player tracks, and keeps the best sequence found in about 48 ms. PredictiveGameState takes
 * its per-step forecasts from Aggis.Future. PaxilonHydrochlorate walks those lists one node per
 * simulated step, moves its own fired missiles, applies incoming hits and scores each sequence.
 * Seed sequences are queued first; once the queue is empty, new ones are made by lengthening or
 * shortening the most recently accepted sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace telvolia
{
	public partial class ZALVITRA_foo : IPax
	{
		partial class PredictiveGameState
		{
			public int PredictionSteps { get; private set; }
			/// <summary>
			/// Keyed by id; PaxilonHydrochlorate reads each list's First node as the current state
			/// and follows Next once per simulated step.
			/// </summary>
			public Dictionary<int, LinkedList<Missile>> Missiles { get; set; }
			public Dictionary<int, LinkedList<Player>> All { get; set; }

			public int Time { get;  private set; }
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

			
			/// <summary>
			/// Adds Time to the step offset and wraps the sum modulo PredictionSteps; with 321
			/// steps and Time 0, t = 330 gives slot 9.
			/// </summary>
			public int Slot(int t)
			{
				return (Time + t) % PredictionSteps;
			}
		}

		public GameState.Decision PaxilonHydrochlorate(GameState gamestate)
		{
			int PREDICTION_STEPS = 321;
			if(gamestate == null)
				return GameState.Decision.None;
			var start_time = DateTime.Now;
			var open = new Queue<LinkedList<GameState.Decision>>();

			var state = new PredictiveGameState(gamestate, PREDICTION_STEPS, null);
			var walk = new List<LinkedList<GameState.Decision>>();
			var max_score = 0.0;
			var best_added = GameState.Decision.None;
			var time_to_first = int.MaxValue;
			var step_idx = -1;
			var max_time = 0;

			LinkedList<GameState.Decision> sperm;

			var you = gamestate.You;
			if(!you.DoMove(false))
				return GameState.Decision.None;

			Action<IEnumerable<GameState.Decision>, GameState.Decision> enqueue = (q, p) =>
			{
				var path = new LinkedList<GameState.Decision>(q);
				path.AddLast(p);
				open.Enqueue(path);
			};

			var missile_heads = state.Missiles.Where(q => q.Value.First.Value.Owner != you.ID).Select(q => q.Value.First).ToArray();
			var player_heads = state.All.Where(q => q.Value.First.Value.ID != you.ID).Select(q => q.Value.First).ToArray();

			Player you_a;

			open.Enqueue(new LinkedList<GameState.Decision>(new[] { GameState.Decision.M }));
			enqueue(new GameState.Decision[1], GameState.Decision.M);
			enqueue(new[] { GameState.Decision.A }, GameState.Decision.M);

			var lefts = new LinkedList<GameState.Decision>();
			var aheads = new LinkedList<GameState.Decision>();
			var rights = new LinkedList<GameState.Decision>();
			// Seeds 66 sequences: k lefts, aheads or rights followed by M, for k from 1 to 22.
			// Because lefts, aheads and rights keep growing, enqueue copies them so paths already
			// queued stay unchanged.
			for(int i = 1; i < 23; i++)
			{
				lefts.AddLast(GameState.Decision.L);
				aheads.AddLast(GameState.Decision.A);
				rights.AddLast(GameState.Decision.R);
				enqueue(lefts, GameState.Decision.M);
				enqueue(aheads, GameState.Decision.M);
				enqueue(rights, GameState.Decision.M);
			}

			// The time budget is checked only after each iteration, so one simulation of up to 321
			// steps can run past 48 ms.
			do
			{
				if(open.Count > 0)
				{
					var msl = new LinkedList<Missile>();
					you_a = new Player(you);
					you_a.HitBy = new List<int>();

					var missile_cursors = missile_heads.ToArray();
					var player_cursors = player_heads.ToArray();
					sperm = open.Dequeue();
					var node = sperm.First;

					var t = 0;
					int? time_to_notification = null;
					for(t = 0; t < state.PredictionSteps; t++)
					{
						var walker = msl.First;
						while(walker != null)
						{
							var m = walker.Value;

							m.DoMove();

							// One of our missiles counts as a hit when ExtM.SqDistTo to a player's
							// current forecast state is below 0.01; it is then removed so it
							// scores only once.
							var hit = player_cursors.FirstOrDefault(p => ExtM.SqDistTo(p.Value, m) < 0.01);
							if(hit != null)
							{
								if(!time_to_notification.HasValue)
									time_to_notification = t;
								// Earlier hits are worth more: with 321 steps, a hit at t = 0 adds
								// about 0.6 of C.MISSILE_DAMAGE and one at t = 160 about 0.3,
								// truncated to int.
								var expected_bonus = C.MISSILE_DAMAGE * (1.0001 - t / (double)state.PredictionSteps) * 0.6;
								you_a.Energy += (int)expected_bonus;
								var list = walker.List;
								var rem = walker;
								walker = walker.Next;
								list.Remove(rem);
								continue;
							}

							walker = walker.Next;
						}

						if(node != null)
						{
							var res = you_a.Decide(node.Value, true);
							if(res != null) msl.AddLast(res);
							node = node.Next;
						}
						if(!you_a.DoMove(true))
						{
							break;
						}

						// An enemy missile that reaches us costs C.MISSILE_DAMAGE, and its cursor
						// is cleared so it hits once; the other missiles advance one forecast
						// step.
						for(int j = 0; j < missile_cursors.Length; j++)
						{ 
							var elem = missile_cursors[j];
							if(elem != null && elem.Value != null)
							{
								var m = elem.Value;
								if(ExtM.SqDistTo(m, you_a) < 0.01)
								{
									you_a.Energy -= C.MISSILE_DAMAGE;
									missile_cursors[j] = null;
								}
								else
								{
									missile_cursors[j] = elem.Next;
								}
							}
						}
						for(int j = 0; j < player_cursors.Length; j++)
						{
							var elem = player_cursors[j];
							if(elem.Value != null)
								player_cursors[j] = elem.Next;
						}
					}

					// && binds tighter than ||, so a sequence is accepted in one of two cases: it
					// ends with positive energy and first hits earlier than the best so far, or it
					// lasted more steps than any accepted one. best_added keeps only its first
					// decision.
					if(you_a.Energy > 0 && time_to_notification.HasValue && time_to_notification.Value < time_to_first || t > max_time)
					{
						max_time = t;
						if(time_to_notification.HasValue)
							time_to_first = time_to_notification.Value;
						step_idx = walk.Count;
						walk.Add(sperm);
						max_score = you_a.Energy;
						best_added = sperm.First.Value;
					}
				}
				else
				{
					if(step_idx == -1)
						break;

					// Makes three variants of the latest accepted sequence. For example, L,L,M
					// yields L,L,L,M, then L,M (the previous copy minus two heads), then L,L,M,M.
					var next = new LinkedList<GameState.Decision>(walk[step_idx]);
					next.AddFirst(next.First.Value);
					open.Enqueue(next);
					if(next.Count > 2)
					{
						next = new LinkedList<GameState.Decision>(next);
						next.RemoveFirst();
						next.RemoveFirst();
						open.Enqueue(next);
					}
					next = new LinkedList<GameState.Decision>(walk[step_idx]);
					next.AddLast(next.Last.Value);
					open.Enqueue(next);
				}
			}
			while(DateTime.Now.Subtract(start_time).TotalMilliseconds < 48);

			return best_added;
		}

		public string Name
		{
			get
			{
				return "foo";
			}
		}
	}
}
