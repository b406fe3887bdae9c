/*
 * Holds one enemy attack's settings, which Parse reads from an XML element and the properties
 * expose read-only. Besides fixed values, Parse collects weighted Invoke child entries and sums
 * their weights into totalWeight, which GetRandomEnemyInvocation uses to pick an enemy name by
 * weighted chance. The Has* properties are true when the matching string is non-empty.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Quasar.Global;


namespace ZombieFootball.Logic
{
	class EnemyAttackAttributes
	{
		private const string TEXTURES_DIR = "Attacks/";

		private int fireInterval;

		private float range;
		private float bulletSpeed;

		private bool predictiveAim;

		private bool instantHit;
		
		private int damage;

		private bool deathAttack;
		private bool suicideAttack;

		private bool invokeEnemies;
		/// <summary>
		/// Parse overwrites this with the invokeCount attribute, also defaulting to 1.
		/// </summary>
		private int invokeCount = 1;
		private List<KeyValuePair<float, string>> enemySpawns = new List<KeyValuePair<float, string>>(1);

		private string sound;

		private string shotParticle;

		private string projectileTexture;
		private string hitParticle;

		/// <summary>
		/// Sum of every Invoke weight; GetRandomEnemyInvocation draws below it.
		/// </summary>
		private float totalWeight = 0f;

		public int FireInterval { get { return fireInterval; } }
		public float Range { get { return range; } }
		public float BulletSpeed { get { return bulletSpeed; } }
		public bool PredictiveAim { get { return predictiveAim; } }
		public bool InstantHit { get { return instantHit; } }
		public int Damage { get { return damage; } }
		public bool DeathAttack { get { return deathAttack; } }
		public bool SuicideAttack { get { return suicideAttack; } }
		public bool InvokeEnemies { get { return invokeEnemies; } }
		public int InvokeCount { get { return invokeCount; } }

		public bool HasSound { get { return sound.Length > 0; } }
		public string Sound { get { return sound; } }

		public bool HasShotParticleSystem { get { return shotParticle.Length > 0; } }
		public string ShotParticleSystem { get { return shotParticle; } }

		public string ProjectileTexture { get { return projectileTexture; } }

		public bool HasHitParticleSystem { get { return hitParticle.Length > 0; } }
		public string HitParticleSystem { get { return hitParticle; } }

		public string GetRandomEnemyInvocation()
		{
			// Callers need at least one Invoke entry, since the fallback indexes the last one.
			float r = GameMath.Random.NextFloat(totalWeight);
			float accum = 0f;
			foreach (KeyValuePair<float, string> kvp in enemySpawns)
			{
				accum += kvp.Key;
				// Walks the running total until it reaches the draw; with weights 2 and 3 (total
				// 5) a draw of 3.5 passes 2, then hits 5 and returns the second enemy. The
				// fallback after the loop covers a draw that floating-point rounding leaves just
				// above the final sum.
				if (accum >= r)
					return kvp.Value;
			} 

			// this should not happen
			return enemySpawns[enemySpawns.Count - 1].Value;
		}

		public static EnemyAttackAttributes Parse(XElement xe)
		{
			EnemyAttackAttributes eaa = new EnemyAttackAttributes();
			eaa.deathAttack = XDocHelper.ParseBoolAttribute(xe, "deathAttack", false);
			eaa.fireInterval = XDocHelper.ParseIntAttribute(xe, "fireInterval");
			eaa.range = XDocHelper.ParseFloatAttribute(xe, "range");
			eaa.suicideAttack = XDocHelper.ParseBoolAttribute(xe, "suicide");
			eaa.predictiveAim = XDocHelper.ParseBoolAttribute(xe, "predictiveAim", false);
			eaa.bulletSpeed = XDocHelper.ParseFloatAttribute(xe, "bulletSpeed");
			eaa.instantHit = XDocHelper.ParseBoolAttribute(xe, "instantHit");
			eaa.damage = XDocHelper.ParseIntAttribute(xe, "damage");
			eaa.invokeEnemies = XDocHelper.ParseBoolAttribute(xe, "invokeEnemies");
			eaa.invokeCount = XDocHelper.ParseIntAttribute(xe, "invokeCount", 1);
			eaa.sound = XDocHelper.GetAttribute(xe, "sound");

			eaa.shotParticle = XDocHelper.GetAttribute(xe, "shotParticle");
			eaa.hitParticle = XDocHelper.GetAttribute(xe, "hitParticle");

			// The directory prefix is added even when no texture attribute is given.
			eaa.projectileTexture = TEXTURES_DIR + XDocHelper.GetAttribute(xe, "texture");

			// Invoke entries keep document order, which decides which enemy a draw lands on.
			foreach (XElement invokeElement in xe.Elements("Invoke"))
			{
				float w = XDocHelper.ParseFloatAttribute(invokeElement, "weight");
				eaa.enemySpawns.Add(
					new KeyValuePair<float, string>(w, XDocHelper.GetAttribute(invokeElement, "enemy")));
				eaa.totalWeight += w;
			}

			return eaa;
		}
	}
}
