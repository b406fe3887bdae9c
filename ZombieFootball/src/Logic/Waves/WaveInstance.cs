using Microsoft.Xna.Framework;
using Quasar.Global;

namespace ZombieFootball.Logic.Waves
{
	/// <summary>
	/// An instance of a wave on-game.
	/// </summary>
	class WaveInstance
	{
		private WaveModifier modifier;
		private Wave wave;
		private long waveStartTime;
		private long[] spawnTimes;


		public float FireRateFactor
		{
			get { return modifier.fireRateMultiplier; }
		}

		public float DamageFactor
		{
			get { return modifier.damageMultiplier; }
		}

		public float SpeedFactor
		{
			get { return modifier.speedMultiplier; }
		}

		public float HealthFactor
		{
			get { return modifier.lifeMultiplier; }
		}

		public float ScoreFactor
		{
			get { return modifier.scoreMultiplier; }
		}

		public long WaveStartTime
		{
			get { return waveStartTime; }
		}

		public int Length
		{
			get { return wave.Length; }
		}

		public string WaveName
		{
			get { return wave.Name; }
		}

		public WaveInstance(WaveModifier modifier, Wave wave)
		{
			this.modifier = modifier;
			this.wave = wave;
			// Each last-spawn time starts at -Interval so the first check passes as soon as the
			// window opens. At From, timeSince is 0, and 0 - (-Interval) >= Interval.
			spawnTimes = new long[wave.EnemySpawns.Count];
			for (int i = 0; i < spawnTimes.Length; i++)
			{
				spawnTimes[i] = -wave.EnemySpawns[i].Interval;
			}
		}

		/// <summary>
		/// Starts this wave.
		/// Sets the game time when the wave will start, in milliseconds.
		/// </summary>
		public void Start(long waveStartTime)
		{
			this.waveStartTime = waveStartTime;
		}

		/// <summary>
		/// Updates this wave in game, spawning enemies.
		/// </summary>
		public void Update(Stage stage)
		{
			// find the time since started this wave
			long actualTime = stage.Timer.TimeSince(waveStartTime);

			// find with spawns we reach now
			int spawns = wave.EnemySpawns.Count;

			for (int i = 0; i < spawns; i++)
			{
				Wave.EnemySpawn spawn = wave.EnemySpawns[i];
				// The window is inclusive at both ends, in milliseconds since the wave start.
				if (actualTime <= spawn.To && actualTime >= spawn.From)
				{
					// check the interval
					long timeSince = actualTime - spawn.From;

					// Example: with Interval 2000, spawns happen near 0, 2000 and 4000. There is
					// at most one spawn per entry per Update, so a long frame does not catch up on
					// missed spawns.
					if (timeSince - spawnTimes[i] >= spawn.Interval)
					{
						// spawn new enemy somewhere offscreen
						Vector2 stagePos = Vector2.Zero;
						// Up to five tries for a point at least 2.5 units from the player. If all
						// five fail, the last candidate is used anyway.
						for (int k = 0; k < GameGlobals.EnemySpawnDistanceTryCount; k++)
						{
							stagePos = stage.RelativeToStagePosition(spawn.GetPosition());

							// dont spawn right at you..
							if (Vector2.Distance(stagePos, stage.Player.Position) >= GameGlobals.EnemySpawnMinDistanceToPlayer)
								break;
						}

						stage.SpawnEnemy(spawn.Enemy, stagePos, spawn.Modifier);

						// save the spawn time for this spawn instance
						spawnTimes[i] = timeSince;
					}
				}
			}
		}
	}
}
