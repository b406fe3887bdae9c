/*
 * Moves enemies in repeating cycles: in each pursue phase an enemy picks one direction and walks
 * straight along it, then in the pause phase it stands still. Per-enemy state lives in a BurstData
 * object fetched from a pool when the AI is attached, kept in a dictionary keyed by enemy Id, and
 * returned to the pool on detach. Update does nothing for an enemy that was never attached.
 */
using System;
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Logic;
using Quasar.Global;
using System.Collections.Generic;

namespace ZombieFootball.Logic.AI
{
	class BurstAI : EnemyAI
	{
		class BurstData
		{
			public Vector2 direction;
			public bool moving;
			public long startTime;

			public void Initialize(long startTime)
			{
				this.direction = Vector2.Zero;
				this.moving = false;

				this.startTime = startTime;
			}
		}

		/// <summary>
		/// Saves the "umbrella" behaviour status.
		/// </summary>
		private Dictionary<int, BurstData> entityData = new Dictionary<int, BurstData>(10);

		public BurstAI()
		{
		}


		public override void AttachToEnemy(Enemy enemy)
		{
			// initialize data...
			BurstData bd = Pool<BurstData>.Fetch();
			// The cycle is timed from this attach moment, so enemies attached at different times
			// are out of phase with each other.
			bd.Initialize(enemy.Stage.Timer.TotalTime);
			// Dictionary.Add throws if an enemy with the same Id is already attached.
			entityData.Add(enemy.Id, bd);

			base.AttachToEnemy(enemy);
		}

		public override void DetachFromEnemy(Enemy enemy)
		{
			// clear slate
			BurstData bd;
			if (entityData.TryGetValue(enemy.Id, out bd))
			{
				Pool<BurstData>.Insert(bd);
			}
			// Remove is a no-op when the Id is absent, so detaching twice does no harm.
			entityData.Remove(enemy.Id);
			base.DetachFromEnemy(enemy);
		}

		/// <summary>
		/// Updates this entity AI.
		/// </summary>
		public override void Update(Enemy enemy)
		{
			BurstData bd;
			if (!entityData.TryGetValue(enemy.Id, out bd))
				// How did this happen?
				return;

			// Elapsed time folded into one pursue+pause cycle; e.g. pursue 1000 and pause 500 give
			// a 1500 cycle, so 1700 elapsed maps to 200, which is in the pursue phase.
			int time = (int)(enemy.Stage.Timer.TotalTime - bd.startTime) % (GameGlobals.Burst_PursueDuration + GameGlobals.Burst_PauseDuration);

			// Using <= makes the instant exactly at the pursue duration still count as pursuing.
			if (time <= GameGlobals.Burst_PursueDuration)
			{
				// The direction is chosen only at the start of each pursue phase, so the enemy
				// keeps a straight line rather than tracking its target.
				if (!bd.moving)
				{
					// look at the player
					Vector2 disp;

					Entity fakeBomb = enemy.Stage.GetNearestFakeBomb(enemy);

					if (fakeBomb != null)
					{
						// Enemy minus bomb points away from the bomb, so a nearby fake bomb makes
						// the enemy move away from it.
						disp = (enemy.Position - fakeBomb.Position);
					}
					else
					{
						Entity target = enemy.Stage.GetNearestFakePlayer(enemy);
						if (target == null)
							target = enemy.Stage.Player;

						disp = (target.Position - enemy.Position);
					}

					// A zero-length displacement is left unnormalized, so an enemy already on its
					// target stays still.
					if (!GameMath.ZeroLength(disp))
						disp.Normalize();

					bd.direction = disp;
					bd.moving = true;

					entityData[enemy.Id] = bd;
				}

				// move
				enemy.SetMovement(bd.direction);
				enemy.SetOrientation(bd.direction);
			}
			else
			{
				// do nothing
				if (bd.moving)
				{
					// Clearing the flag makes the next pursue phase pick a fresh direction.
					bd.moving = false;
					entityData[enemy.Id] = bd;
				}
				enemy.SetMovement(Vector2.Zero);
			}
		}
	}
}
