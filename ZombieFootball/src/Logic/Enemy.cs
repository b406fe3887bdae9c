/*
 * A reusable enemy entity that moves through Released, Alive and Dead states. Init works out
 * health from the attributes, modifier and wave factors, attaches an AI and seeds one timer per
 * attack. While alive, Update lets the AI set movement, scales the body velocity, and fires each
 * non-death attack whose range and interval allow it, against the nearest fake player or else the
 * player. Damage drains health and calls Die at zero; Die fires the death attacks, may drop an
 * item and raises OnDeath. Stage.RemoveEnemy is called after EnemyDeathTime has passed, and
 * Release clears the AI and handlers before reuse.
 */
using System;
using System.Collections.Generic;
using FarseerPhysics;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using FarseerPhysics.Dynamics.Contacts;
using Microsoft.Xna.Framework;
using Quasar.Textures;
using Quasar.Global;
using Quasar.GameUtils;
using Quasar;

using ZombieFootball.Logic.Waves;
using ZombieFootball.Logic.Mode.Arcade;

namespace ZombieFootball.Logic
{
	#pragma warning disable 0109
	internal class Enemy :ReusableEntity
	{
		public enum EnemyState
		{
			Released = 0,
			Alive,
			Dead
		}

		public delegate void EnemyHandler (Enemy enemy);
		public event EnemyHandler OnDeath;

		public delegate void EnemyAttackHandler (Enemy enemy, EnemyAttackAttributes attack);
		public event EnemyAttackHandler OnAttack;

		private EnemyState state = EnemyState.Released;
		public EnemyState State {
			get {
				return state;
			}
		}

		public bool IsAlive {
			get {
				return state == EnemyState.Alive;
			}
		}

		private int id;
		public int Id {
			get {
				return id;
			}
		}


		public Enemy (Stage stage)
			:base (stage, GameGlobals.EnemyRadius)
		{
		}
		
		protected override void InitPhysics (World world, float radius)
		{
			base.InitPhysics (world, radius);
			Fixture.Body.BodyType = BodyType.Static;
		}

		private int health;
		public int Health {
			get {
				return health;
			}
		}
		private EnemyAttributes attributes;
		public EnemyAttributes Attributes {
			get {
				return attributes;
			}
		}
		private EnemyModifier modifier;
		public EnemyModifier Modifier {
			get {
				return modifier;
			}
		}
		public int Score {
			get {
				// The product is truncated by the int cast; for example, 100 × 1.5 × 1.2 gives
				// 180.
				return (int)(attributes.Score*modifier.ScoreFactor*Stage.WaveInstance.ScoreFactor);
			}
		}

		public void Init (Vector2 position, int id, EnemyAttributes attributes, EnemyModifier modifier)
		{
			deathTime = 0;
			this.attributes = attributes;
			this.id = id;
			// Uses the modifier argument, because the field is assigned only after base Init; for
			// example, 100 × 1.5 × 0.8 gives 120, with any fraction truncated.
			health = (int)(attributes.StartingHealth*modifier.LifeFactor*Stage.WaveInstance.HealthFactor);
			state = EnemyState.Alive;
			Init (position);

			this.modifier = modifier;

			enemyAI = EnemyAI.GetEnemyAI (attributes.AIMode);
			enemyAI.AttachToEnemy (this);

			lastAttackTimes.Clear ();
			for (int i=0 ;i<attributes.Attacks .Count ;i++ ) {
				// Backdates each timer by half its interval, so at unscaled rates an attack with
				// FireInterval 2000 can first fire 1000 ms after spawn.
				lastAttackTimes.Add (Stage.Timer.TotalTime - attributes.Attacks[i].FireInterval/2);
			}
		}

		private EnemyAI enemyAI;
		/// <summary>
		/// Index-aligned with attributes.Attacks and refilled by each Init.
		/// </summary>
		private List<long> lastAttackTimes = new List<long> (4);
		private long freezeTime = -5000;

		public override void Release ()
		{
			// Resetting the freeze stamp keeps a reused enemy from carrying a freeze over from its
			// previous life.
			freezeTime = -5000;
			state = EnemyState.Released;
			// Assumes Init has attached an AI. Clearing the events drops every subscriber before
			// the entity is reused.
			enemyAI.DetachFromEnemy (this);
			enemyAI = null;
			OnDeath = null;
			OnAttack = null;
			base.Release ();
		}

		private Vector2 movement;
		public void SetMovement (Vector2 dir)
		{
			movement = dir;
		}

		private long deathTime;
		public override void Update ()
		{
			if (State == EnemyState.Alive) {
				enemyAI.Update (this);
				// The AI sets movement through SetMovement, and it is multiplied by walk speed and
				// the modifier, wave, earthquake and freeze factors; for example, speed 2 × wave
				// 1.5 × freeze 0.5 gives 1.5 times movement.
				Body.LinearVelocity = movement*(Attributes.WalkSpeed*Modifier.SpeedFactor*Stage.WaveInstance.SpeedFactor* (Stage.IsEarthquakeGoingOn ? GameGlobals.PowerUp_EarthquakeSpeedFactor(ShopManager.Instance.SecondarySkillLevel) : 1.0f) * (IsFrozen ? GameGlobals.FreezeSpeedFactor : 1.0f));

				Entity nearestEntity = Stage.GetNearestFakePlayer (this);
				if (nearestEntity == null) {
					nearestEntity = Stage.Player;
				}
				float targetDistance = Vector2.Distance (nearestEntity.Position, Position);
				for (int i=0, count=attributes.Attacks.Count; i<count; i++) {
					EnemyAttackAttributes attack = attributes.Attacks[i];
					if (attack.DeathAttack) {
						continue;
					}
					// Out-of-range and death attacks are skipped, leaving their timers untouched.
					if (targetDistance > attack.Range) {
						continue;
					}
					long lastAttackTime = lastAttackTimes[i];
					int fireInterval = (int)(attack.FireInterval * ((IsFrozen) ? GameGlobals.FreezeAttackIntervalFactor : 1.0));
					// Elapsed time is multiplied by the fire-rate factors, so a combined factor of
					// 2 lets a 1000 ms attack fire after 500 ms; freezing scales the interval
					// itself.
					if (Stage.Timer.TimeSince (lastAttackTime) * Modifier.FireRateFactor*Stage.WaveInstance.FireRateFactor >= fireInterval) {
						if (attack.InvokeEnemies) {
							for (int j=0; j<attack.InvokeCount; j++) {
								string enemyName = attack.GetRandomEnemyInvocation ();
								EnemyAttributes enemyAttributes = EnemyAttributesManager.GetAttributes (enemyName);
								Stage.DoSpawnEnemyAttack (this, attack, enemyAttributes, Position, Modifier);
							}
						} else if (attack.InstantHit) {
							// Only the real player takes direct damage here; a fake-player target
							// only receives DoInstantHitAttack.
							if (nearestEntity == Stage.Player) {
								Stage.Player.Damage (this, attack, (int)(attack.Damage * Modifier.DamageFactor*Stage.WaveInstance.DamageFactor));
							}
							Stage.DoInstantHitAttack (this, nearestEntity, attack);
						} else {
							Stage.ShootEnemyBullet (this, nearestEntity, attack);
						}
						
						if (attack.SuicideAttack) {
							Die ();
						}
						if (OnAttack != null) {
							OnAttack (this, attack);
						}
						// Restarts this attack's interval after it fires.
						lastAttackTimes[i] = Stage.Timer.TotalTime;
					}
				}
			} else if (State == EnemyState.Dead && Stage.Timer.TimeSince (deathTime) >= GameGlobals.EnemyDeathTime) {
				Stage.RemoveEnemy (this);
			}
			base.Update ();
		}

		public void Damage (int damage)
		{
			if (State == EnemyState.Alive) {
				// Notified on every hit to a live enemy, including the killing one; damage at or
				// above health kills, so health 10 with damage 10 calls Die.
				Stage.EnemyDamaged (this);
				if (health <= damage) {
					health = 0;
					Die ();
				} else {
					health -= damage;
				}
			}
		}

		public void Freeze ()
		{
			freezeTime = Stage.Timer.TotalTime;
		}

		public bool IsFrozen {
			get {
				// The window is inclusive and measured from the last Freeze call.
				return Stage.Timer.TimeSince (freezeTime) <= GameGlobals.FreezeDuration;
			}
		}

		private void Die ()
		{
			// Guards against running the death logic twice.
			if (State != EnemyState.Alive) {
				return;
			}
			health = 0;
			Body.LinearVelocity = Vector2.Zero;
			
			Entity nearestEntity = Stage.GetNearestFakePlayer (this);
			if (nearestEntity == null) {
				nearestEntity = Stage.Player;
			}
			
			float targetDistance = Vector2.Distance (nearestEntity.Position, Position);
			for (int i=0, count=attributes.Attacks.Count; i<count; i++) {
				EnemyAttackAttributes attack = attributes.Attacks[i];
				// Only death attacks run here; instant hits check range at this point, and spawned
				// enemies go through SpawnEnemy rather than DoSpawnEnemyAttack.
				if (attack.DeathAttack) {
					if (attack.InvokeEnemies) {
						for (int j=0; j<attack.InvokeCount; j++) {
							string enemyName = attack.GetRandomEnemyInvocation ();
							EnemyAttributes enemyAttributes = EnemyAttributesManager.GetAttributes (enemyName);
							Stage.SpawnEnemy (enemyAttributes, Position, Modifier);
						}
					} else if (attack.InstantHit) {
						if ((attack.Range >= targetDistance) && nearestEntity == Stage.Player) {
							Stage.Player.Damage (this, attack, (int)(attack.Damage * Modifier.DamageFactor*Stage.WaveInstance.DamageFactor));
						}
						Stage.DoInstantHitAttack (this, nearestEntity, attack);
					} else {
						Stage.ShootEnemyBullet (this, nearestEntity, attack);
					}
				}
			}

			if (GameMath.Random.NextFloat () < GameGlobals.EnemyItemDropChance) {
				Stage.DropItem (this);
			}

			// The state is set to Dead before OnDeath, so handlers see Dead. deathTime is stamped
			// afterwards and starts the removal countdown in Update.
			state = EnemyState.Dead;
			if (OnDeath != null) {
				OnDeath (this);
			}
			deathTime = Stage.Timer.TotalTime;
		}
	}
}
