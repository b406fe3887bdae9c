/*
 * Tracks one arcade run: it subscribes to the loaded stage's and player's events, turns them into
 * score, money and award progress, and ends the run when the player dies. OnWaveStart snapshots
 * player state that OnWaveEnded compares against to decide wave-based awards, so those two
 * handlers work in start/end pairs. Update starts a freshly created stage and credits play time;
 * FinishStage records the score, checks the global rank and saves the shop, but only in ArcadeSolo
 * mode.
 */
using System;
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Awards;
using Quasar.GameUtils.Logic;
using Quasar.GameUtils.Logic.Mode;
using Quasar.GameUtils.Scores;
using Quasar.Language;
using ZombieFootball.Logic.Mode.Arcade.Solo;
using ZombieFootball.Scores;

namespace ZombieFootball.Logic.Mode.Arcade
{
	internal class ArcadeGameData : BaseGameData<Stage>
	{
		/// <summary>
		/// Receives every term of the wave bonus computed in OnWaveEnded together with its total.
		/// </summary>
		public delegate void WaveHandler(int wave, int time, int timeScore, int waveEndScore, float scoreFactor, int totalScore);

		protected ArcadePersistentGameData persistentData;

		private SingleScoreManager scores;

		/// <summary>
		/// Counts enemy deaths for the whole run; nothing in this class resets it.
		/// </summary>
		private int enemiesKilled;

		/// <summary>
		/// -1 means no power used yet; with the ceiling division in OnWaveStart this yields period 0.
		/// </summary>
		private int lastWaveUsedPower = -1;

		/// <summary>
		/// The player's LastDamage at the start of the current wave; an unchanged value at wave end
		/// means no damage was taken during the wave.
		/// </summary>
		private long lastPlayerDamage;

		/// <summary>
		/// Refreshed only at the first wave of a period, so it spans the whole period for the
		/// flawless check.
		/// </summary>
		private long matchLastPlayerDamage;

		/// <summary>
		/// This and the next two fields are wave-start snapshots of position, balls sent and dash
		/// time, compared at wave end.
		/// </summary>
		private Vector2 startPosition = Vector2.Zero;

		private int ballsSent;

		private long dashActivationTime;

		public event WaveHandler OnWaveEnd;

		public ArcadeGameData(ArcadePersistentGameData persistentData)
			: base(persistentData, StageLoader.Instance)
		{
			this.persistentData = persistentData;
			modeDescription = LanguageManager.Texts["ARCADE_INTRODUCTION"];
			modeShortDescription = LanguageManager.Texts["ARCADE_SHORT_INTRODUCTION"];
			modeTitle = LanguageManager.Texts["ARCADE_TITLE"];
			scores = new SingleScoreManager();
		}

		public SingleScoreManager Score
		{
			get
			{
				return scores;
			}
		}

		public int CurrentWave
		{
			get
			{
				if (Stage == null)
				{
					return 0;
				}
				return Stage.WaveManager.CurrentWave;
			}
		}

		public int EnemiesKilled
		{
			get
			{
				return enemiesKilled;
			}
		}

		public override void PrepareNextStage()
		{
			// Only the first configured player index is placed on the static StageLoader before
			// the next stage loads.
			StageLoader.PlayerIndex = persistentData.Setup.PlayerIndices[0];
		}

		protected override IStage DoLoadStage()
		{
			// The cast expects the loader to produce this game's Stage; a different type would
			// leave stage null and fail at the first subscription.
			Stage stage = base.DoLoadStage() as Stage;
			stage.OnPlayerDeath += OnPlayerDeath;
			stage.OnEnemyDeath += OnEnemyDeath;
			stage.OnWaveEnd += OnWaveEnded;
			stage.OnWaveStart += OnWaveStart;
			stage.OnAddMoney += OnAddMoney;
			stage.OnAddScore += OnAddScore;
			stage.Player.OnUsePrimaryPowerUp += OnUsePrimarySkill;
			stage.Player.OnUseSecondaryPowerUp += OnUseSecondarySkill;
			stage.Player.OnEnemyHit += OnEnemyHit;
			return stage;
		}

		private void OnEnemyHit(Enemy target, int comboCount)
		{
			// Only hits with a positive combo count advance perfect_accuracy.
			if (comboCount > 0)
			{
				SoloGameConfig soloGameConfig = (SoloGameConfig)persistentData.Setup;
				AwardManager.Instance.IncAwardProgress(soloGameConfig.PlayerIndex, "perfect_accuracy", 1u);
			}
		}

		private void OnUsePrimarySkill(Player player, PrimaryPowerUpType type)
		{
			SoloGameConfig soloGameConfig = (SoloGameConfig)persistentData.Setup;
			AwardManager.Instance.IncAwardProgress(soloGameConfig.PlayerIndex, "gifted", 1u);
			// The wave recorded here feeds the natural check in OnWaveStart and the splode check
			// in OnWaveEnded.
			lastWaveUsedPower = Stage.WaveManager.CurrentWave;
		}

		private void OnUseSecondarySkill(Player player, SecondaryPowerUpType type)
		{
			lastWaveUsedPower = Stage.WaveManager.CurrentWave;
			SoloGameConfig soloGameConfig = (SoloGameConfig)persistentData.Setup;
			AwardManager.Instance.IncAwardProgress(soloGameConfig.PlayerIndex, "gifted", 1u);
		}

		private void OnWaveStart(Stage s, int wave)
		{
			startPosition = s.Player.Position;
			ballsSent = s.Player.TotalBallsSent;
			dashActivationTime = s.Player.DashActivationTime;
			lastPlayerDamage = s.Player.LastDamage;
			// Period-wide damage snapshot is taken only at a period's first wave.
			if (s.WaveManager.WaveInPeriod == 0)
			{
				matchLastPlayerDamage = lastPlayerDamage;
			}
			// Ceiling division of the last power wave by WavesPerPeriod: with 5 waves per period
			// and no power used, (-1 + 4) / 5 = 0, so natural unlocks once FullPeriods reaches 2;
			// after power use in wave 7, (7 + 4) / 5 = 2, so FullPeriods must reach 4.
			if (s.WaveManager.FullPeriods - (lastWaveUsedPower + s.WaveManager.WavesPerPeriod - 1) / s.WaveManager.WavesPerPeriod >= 2)
			{
				SoloGameConfig soloGameConfig = (SoloGameConfig)persistentData.Setup;
				AwardManager.Instance.UnlockAward(soloGameConfig.PlayerIndex, "natural");
			}
			// These unlock calls repeat on every later wave start once the thresholds of 1 and 5
			// full periods are met.
			if (s.WaveManager.FullPeriods >= 1)
			{
				SoloGameConfig soloGameConfig = (SoloGameConfig)persistentData.Setup;
				AwardManager.Instance.UnlockAward(soloGameConfig.PlayerIndex, "rookie");
			}
			if (s.WaveManager.FullPeriods >= 5)
			{
				SoloGameConfig soloGameConfig = (SoloGameConfig)persistentData.Setup;
				AwardManager.Instance.UnlockAward(soloGameConfig.PlayerIndex, "mvp");
			}
		}

		private void OnAddScore(Stage s, ItemDrop itemDrop, int amount)
		{
			SoloGameConfig soloGameConfig = (SoloGameConfig)persistentData.Setup;
			// Item-drop score goes both to the run score and, by the same amount, to score_frenzy.
			AwardManager.Instance.IncAwardProgress(soloGameConfig.PlayerIndex, "score_frenzy", (uint)amount);
			scores.AddScore(amount);
		}

		private void OnAddMoney(Stage s, ItemDrop itemDrop, int amount)
		{
			ShopManager.Instance.IncMoney(amount);
		}

		private void OnPlayerDeath(Stage stage, Player player)
		{
			SoloGameConfig soloGameConfig = (SoloGameConfig)persistentData.Setup;
			// power_greed unlocks when death comes while a charged attack is still charging.
			if (player.ChargedAttackState == Player.ChargeState.Charging)
			{
				AwardManager.Instance.UnlockAward(soloGameConfig.PlayerIndex, "power_greed");
			}
			AwardManager.Instance.IncAwardProgress(soloGameConfig.PlayerIndex, "well_done_hero", 1u);
			FinishStage();
		}

		private void OnEnemyDeath(Stage stage, Enemy enemy)
		{
			enemiesKilled++;
			SoloGameConfig soloGameConfig = (SoloGameConfig)persistentData.Setup;
			AwardManager.Instance.IncAwardProgress(soloGameConfig.PlayerIndex, "score_frenzy", (uint)enemy.Score);
			scores.AddScore(enemy.Score);
			AwardManager.Instance.IncAwardProgress(soloGameConfig.PlayerIndex, "call_them_infected", 1u);
		}

		private void OnWaveEnded(Stage stage, int wave)
		{
			// Over-time is cut to whole thousands of timer units before the per-second loss:
			// Length 60000 and elapsed 75500 give overTime 15500, so 15 losses; finishing early
			// makes overTime negative and lifts timeScore above WaveMaxTimeScore.
			int time = (int)Stage.Timer.TimeSince(Stage.WaveInstance.WaveStartTime);
			int overTime = time - Stage.WaveInstance.Length;
			int timeScore = Math.Max(0, GameGlobals.WaveMaxTimeScore - overTime / 1000 * GameGlobals.WaveTimeScoreLostPerSecond);
			int waveEndScore = GameGlobals.WaveEndScore;
			float scoreFactor = Stage.WaveInstance.ScoreFactor;
			// Scaled then truncated: (timeScore 400 + waveEndScore 100) * 1.5 gives 750.
			int totalScore = (int)((timeScore + waveEndScore) * scoreFactor);
			SoloGameConfig soloGameConfig = (SoloGameConfig)persistentData.Setup;
			AwardManager.Instance.IncAwardProgress(soloGameConfig.PlayerIndex, "score_frenzy", (uint)totalScore);
			scores.AddScore(totalScore);
			// Listeners get the breakdown after the total has already been added to the score.
			if (OnWaveEnd != null)
			{
				OnWaveEnd(wave, time, timeScore, waveEndScore, scoreFactor, totalScore);
			}
			if (stage.Player.LastDamage == lastPlayerDamage)
			{
				AwardManager.Instance.UnlockAward(soloGameConfig.PlayerIndex, "fair_play");
			}
			// flawless needs the last wave of a period and no change in LastDamage since that
			// period's first wave started.
			if (stage.WaveManager.WaveInPeriod == stage.WaveManager.WavesPerPeriod - 1 && matchLastPlayerDamage == stage.Player.LastDamage)
			{
				AwardManager.Instance.UnlockAward(soloGameConfig.PlayerIndex, "flawless");
			}
			if (dashActivationTime == stage.Player.DashActivationTime)
			{
				AwardManager.Instance.UnlockAward(soloGameConfig.PlayerIndex, "slow_and_steady");
			}
			// splode needs no balls sent, no dash and no power used during this wave.
			if (stage.Player.TotalBallsSent == ballsSent && dashActivationTime == stage.Player.DashActivationTime && lastWaveUsedPower != wave)
			{
				AwardManager.Instance.UnlockAward(soloGameConfig.PlayerIndex, "splode");
			}
			// Exact Vector2 equality, so any movement at all during the wave blocks stand_still.
			if (stage.Player.Position == startPosition)
			{
				AwardManager.Instance.UnlockAward(soloGameConfig.PlayerIndex, "stand_still");
			}
		}

		public override void Update()
		{
			base.Update();
			// A freshly created stage is started by the next Update; while playing, each Update
			// credits the timer's last interval to seasoned_player.
			switch (Stage.StageState)
			{
				case StageState.Created:
					Stage.StartGame();
					break;
				case StageState.Playing:
					{
						SoloGameConfig soloGameConfig = (SoloGameConfig)persistentData.Setup;
						AwardManager.Instance.IncAwardProgress(soloGameConfig.PlayerIndex, "seasoned_player", (uint)Stage.Timer.LastInterval);
						break;
					}
			}
		}

		public override void FinishStage()
		{
			// The stage is finished before scores are recorded, and base.FinishStage runs last.
			Stage.FinishStage();
			// Scores and shop saving only run for the ArcadeSolo game mode.
			if (((BaseGameSetup<GameMode>)persistentData.Setup).GameMode == GameMode.ArcadeSolo)
			{
				if (scores.Score > 0)
				{
					SoloGameConfig soloGameConfig = (SoloGameConfig)persistentData.Setup;
					// The stored wave count is CurrentWave + 1, alongside the run score.
					GameScoreManager.Instance.SetNewScore(soloGameConfig.PlayerIndex, Stage.WaveManager.CurrentWave + 1, scores.Score);
					uint playerPosition = 0u;
					if (GameScoreManager.Instance.ScoreOrganizer.BestEntry(soloGameConfig.PlayerIndex, ScorePeriod.Global, false, out playerPosition) != null)
					{
						int count = GameScoreManager.Instance.AggregateHighscores(ScorePeriod.Global).Count;
						// elite needs more than 20 global entries and a position in the top 5
						// percent by integer division: with 40 entries, positions 0 to 2 pass (2 *
						// 100 / 40 = 5) and 3 fails (7).
						if (count > 20 && playerPosition * 100 / count <= 5)
						{
							AwardManager.Instance.UnlockAward(soloGameConfig.PlayerIndex, "elite");
						}
					}
				}
				// Runs for every ArcadeSolo finish, including a zero score.
				ShopManager.Instance.Save();
			}
			base.FinishStage();
		}
	}
}
