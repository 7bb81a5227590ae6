/*
 * Picks the own ship's next action by testing scripted action sequences against a prediction of
 * all other ships and missiles, within about 48 ms. Future steps every entity forward from the
 * current state and stores each one's states as a linked-list timeline, applying hits and energy
 * drain as it goes. Think replays each candidate plan for a copy of the own ship against those
 * timelines and scores it by the copy's final energy. It then keeps varying the best plan until
 * time runs out, and returns only that plan's first decision.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace telvolia
{
    public class Aggis
    {
		public GameState.Decision Think(GameState gamestate)
		{
			if (gamestate == null) return GameState.Decision.None;
			// Start of the 48 ms budget, which also covers building the prediction below.
			DateTime start = DateTime.Now;

			// No plan is passed, so the own ship's predicted path here makes no decisions.
			Future predictedFuture = new Future(
				  gamestate
				, 321
			);

			// commissions keeps each plan that set a new best, with maxScoreFutIndex pointing at
			// the latest; open holds plans still to simulate, first in first out.
			List<LinkedList<GameState.Decision>> commissions = new List<LinkedList<GameState.Decision>>();
			var open = new Queue<LinkedList<GameState.Decision>>();

			// A plan becomes best only if its final energy is above zero, so if no plan reaches
			// that, None is returned.
			double maxScore = 0.0;
			GameState.Decision committing = GameState.Decision.None;
			int maxScoreFutIndex = -1;

			Player you;
			if (!(you = gamestate.You).DoMove()) return GameState.Decision.None;

			// The prefix is copied, so li, ta and ri can keep growing and be reused below.
			Action<IEnumerable<GameState.Decision>, GameState.Decision> enqueue = (q, p) => {
				var commission = new LinkedList<GameState.Decision>(q);
				commission.AddLast(p);
				open.Enqueue(commission);
			};

			// Only enemy missiles and other ships are kept, each as a cursor on the first timeline
			// node, the current state.
			var missiles = predictedFuture.Missiles
				.Where(q => q.Value.First.Value.Owner != you.ID)
				.Select(q => q.Value.First).ToArray();
			var ships = predictedFuture.All
				.Where(q => q.Value.First.Value.ID != you.ID)
				.Select(q => q.Value.First).ToArray();

			// Seed plans: fire now, fire after one step holding the array's default decision, and
			// fire after one acceleration.
			open.Enqueue(new LinkedList<GameState.Decision>(new[] { GameState.Decision.M }));
			enqueue(new GameState.Decision[1], GameState.Decision.M);
			enqueue(new[] { GameState.Decision.A }, GameState.Decision.M);

			var li = new LinkedList<GameState.Decision>();
			var ta = new LinkedList<GameState.Decision>();
			var ri = new LinkedList<GameState.Decision>();
			// Adds i turns left, i accelerations or i turns right followed by a shot, for i from 1
			// to 179; e.g. i = 3 gives L L L M.
			for (int i = 1; i < 180; i++)
			{
				li.AddLast(GameState.Decision.L);
				ta.AddLast(GameState.Decision.A);
				ri.AddLast(GameState.Decision.R);
				enqueue(li, GameState.Decision.M);
				enqueue(ta, GameState.Decision.M);
				enqueue(ri, GameState.Decision.M);
			}

			do
			{
				if (open.Count > 0)
				{
					var missileClones = new LinkedList<Missile>();

					Player me = new Player(you);
					me.HitBy = new List<int>();
					// Per-plan copies of the cursor arrays, since the simulation advances or nulls
					// their entries.
					var mclo = missiles.ToArray();
					var sclo = ships.ToArray();
					var commi = open.Dequeue();
					var planNode = commi.First;
					for (int j = 0; j < predictedFuture.PredictionSteps; j++)
					{
						var missileNode = missileClones.First;
						while (missileNode != null)
						{
							var m = missileNode.Value;
							m.DoMove();

							var possibleTarget = sclo.FirstOrDefault(p => p.Value.SqDistTo(m) < C.SUN_RADIUS_SQ);
							if(possibleTarget != null)
							{
								// Earlier hits score more: with 321 steps a hit at j = 0 adds
								// about 0.6 of MISSILE_DAMAGE to the copy's energy, and a hit at j
								// = 160 adds about 0.3.
								double reward = C.MISSILE_DAMAGE * (1.0001 - j / (double)predictedFuture.PredictionSteps) * 0.6;
								me.Energy += (int)reward;
								var removed = missileNode;
								missileNode = missileNode.Next;
								// The next node is read before removal, because a removed node no
								// longer links into the list.
								removed.List.Remove(removed);
							}
							else missileNode = missileNode.Next;
						}

						// The plan gives one decision per step; once it runs out, the ship just
						// drifts.
						if (planNode != null)
						{
							var candidate = me.Decide(
								planNode.Value
							);
							if (candidate != null) missileClones.AddLast(candidate);
							planNode = planNode.Next;
						}

						if (!me.DoMove(true))
						{
							break;
						}
						// Enemy missiles step along their timelines; one that comes within range
						// of the copy deals damage once, then its slot is nulled.
						for (int i = 0; i < mclo.Length; i++)
						{
							var missile = mclo[i];
							if (missile == null || missile.Value == null) continue;
							var missileValue = missile.Value;
							if (missileValue.SqDistTo(me) < C.SUN_RADIUS_SQ)
							{
								me.Energy -= C.MISSILE_DAMAGE;
								mclo[i] = null;
							}
							else mclo[i] = missile.Next;
						}
						// Other ships advance too, so the own missiles are tested against
						// positions from the same step.
						for (int i = 0; i < sclo.Length; i++) if (sclo[i].Value != null) sclo[i] = sclo[i].Next;
					}

					// Strictly greater, so on a tie the earlier plan stays best.
					if (me.Energy > maxScore)
					{
						maxScoreFutIndex = commissions.Count;
						commissions.Add(commi);
						maxScore = me.Energy;
						committing = commi.First.Value;
					}
				}
				else
				{
					if (maxScoreFutIndex == -1) break;
					// Queues three variants of the best plan: its first decision doubled, one
					// fewer leading decision, and its last decision repeated. E.g. L L M gives L L
					// L M, L M and L L M M.
					var x = new LinkedList<GameState.Decision>(commissions[maxScoreFutIndex]);
					x.AddFirst(x.First.Value);
					open.Enqueue(x);
					if (x.Count > 2)
					{
						x = new LinkedList<GameState.Decision>(x);
						x.RemoveFirst();
						x.RemoveFirst();
						open.Enqueue(x);
					}
					x = new LinkedList<GameState.Decision>(commissions[maxScoreFutIndex]);
					x.AddLast(x.Last.Value);
					open.Enqueue(x);
				}

				// Checked only after a whole plan or refinement, so one simulation can overrun the
				// budget.
				if (DateTime.Now.Subtract(start).TotalMilliseconds >= 48) break;
			} while (true);
			return committing;
		}
			/// <summary>
			/// Each timeline starts with the current state; every later node is one step further,
			/// or null once the entity is gone.
			/// </summary>
			internal class Future
			{
				public int PredictionSteps { get; private set; }
				public Dictionary<int, LinkedList<Missile>> Missiles { get; set; }
				public Dictionary<int, LinkedList<Player>> All { get; set; }
				public int Time { get; private set; }

				public Future(
					GameState state,
					int predictionSteps = 432,
					LinkedList<GameState.Decision> commis = null
				)
				{
					PredictionSteps = predictionSteps;
					Missiles = state.Missiles.ToDictionary(p => p.ID, p => new LinkedList<Missile>(new[] { p }));
					All = state.All.ToDictionary(p => p.ID, p => new LinkedList<Player>(new[] { p }));

					int youID = state.YouID;

					var missiles = Missiles.Select(q => q.Value.First).ToList();
					var ships = All.Select(q => q.Value.First).ToArray();
					var commit = commis == null ? null : commis.First;
					for (int i = 0; i < PredictionSteps; i++)
					{
						int j = 0;
						for (; j < missiles.Count; j++)
						{
							var missile = missiles[j];
							if (missile.Value == null) continue;
							// A missile's next state is a moved copy, or null if DoMove fails in
							// the sun.
							if (missile.Next == null)
							{
								var fut = new Missile(missile.Value);
								missile.List.AddLast(fut.DoMove() ? fut : null);
							}
							var next = missile.Next.Value;
							if (next != null)
							{
								// The missile's next state is tested against every ship except its
								// owner.
								var hit = ships.FirstOrDefault(p => next.SqDistTo(p.Value) < C.SUN_RADIUS_SQ && next.Owner != p.Value.ID);
								if (hit != null)
								{
									var victim = hit.Value;
									if (victim.HitBy == null) victim.HitBy = new List<int>();
									victim.HitBy.Add(next.ID);
									victim.Energy -= C.MISSILE_DAMAGE;

									// The owner gains the damage, and its timeline is cut after
									// the current node so later states are rebuilt from the raised
									// energy.
									var attacker = ships.FirstOrDefault(q => q.Value != null && q.Value.ID == next.Owner);
									if(attacker != null)
									{
										attacker.Value.Energy += C.MISSILE_DAMAGE;
										while (attacker.Next != null) attacker.List.RemoveLast();
									}

									// A null node ends the missile: its cursor moves onto it and
									// is skipped from then on.
									missile.Next.Value = null;
								}
							}
							missiles[j] = missile.Next;
						}
						j = 0;
						for (; j < ships.Length; j++)
						{
							var guy = ships[j];
							if (guy.Value == null) continue;
							if (guy.Next == null)
							{
								var fut = new Player(guy.Value);
								All[fut.ID].AddLast(fut.DoMove(true) ? fut : null);
							}
							var future = guy.Next.Value;
							if (future != null)
							{
								// The own ship follows the given plan; any fired weapon gets its
								// own cursor and moves from the next step on.
								if (future.ID == youID)
								{
									if (commit != null)
									{
										var fire = future.Decide(commit.Value);
										if (fire != null) missiles.Add(new LinkedList<Missile>(new[] { fire }).First);
										commit = commit.Next;
									}
								}
								// Every live predicted ship loses 5 energy per step.
								future.Energy -= 5;
							}
							ships[j] = guy.Next;
						}
					}
				}
			}
	}
}
