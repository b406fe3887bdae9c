using System;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Quasar.GameUtils.Logic.Mode;
using Quasar.GameUtils.Scores;
using Quasar.Global;
using Quasar.Input;
using Quasar.Language;
using Xunit;
using ZombieFootball.Logic;
using ZombieFootball.Logic.Mode.Arcade;
using ZombieFootball.Logic.Waves;
using ZombieFootball.Scores;
using ZombieFootball.Sections;

namespace ZombieFootball.Tests
{
    public class RoundTests : IDisposable
    {
        /// <summary>An enemy that stands still and never attacks.</summary>
        static readonly EnemyAttributes Dummy = EnemyAttributes.Parse(XElement.Parse(
            "<Enemy name='Dummy' ai='0' health='1000' texture='Zombie' animation='Zombie' walkSpeed='0' " +
            "appearSound='' dieSound='' growlSound='' score='0' />"));

        static readonly EnemyModifier NoModifier = EnemyModifier.Parse(new XElement("Modifier"));

        /// <summary>Leaves a round still in play, so its stage is disposed and saving is enabled again.</summary>
        public void Dispose()
        {
            if (GameRunner.Section<StageSection>() != null)
            {
                GameRunner.Game.GoToMainMenu();
                GameRunner.Frame();
            }
        }

        static string Text(string key)
        {
            return LanguageManager.Texts[key];
        }

        /// <summary>Play on the main menu; frames until the stage section plays the round.</summary>
        static ArcadeGameData Play()
        {
            GameRunner.Press(Keys.Enter);
            for (int i = 0; i < 10 && GameRunner.Section<StageSection>() == null; i++)
                GameRunner.Frame();
            Assert.NotNull(GameRunner.Section<StageSection>());
            return (ArcadeGameData)GameManager.CurrentGame;
        }

        /// <summary>A new game and a round in its kick-off countdown (no wave spawns yet).</summary>
        static Stage StartRound()
        {
            GameRunner.Start();
            Stage stage = Play().Stage;
            GameRunner.Frame();
            Assert.Equal(StageState.WaveStarting, stage.StageState);
            return stage;
        }

        static Enemy Spawn(Stage stage, EnemyAttributes attributes, float x, float y)
        {
            stage.SpawnEnemy(attributes, new Vector2(x, y), NoModifier);
            return stage.Enemies.Last();
        }

        static void RunUntilDead(Player player)
        {
            for (int i = 0; i < 10000 && player.IsAlive; i++)
                GameRunner.Frame();
        }

        /// <summary>
        /// Play loads the round's stage (LOADING, then READY) and hands it to the stage section;
        /// the kick-off banner shows, Z throws at the zombies and a kill adds its score; left alone
        /// the player dies, the round is finished and scored, and the results show the score with
        /// the right key for Retry, Exit and Shop; Retry plays a new round from wave 1, Continue
        /// goes back to the main menu.
        /// </summary>
        [Fact]
        public void PlayKillDieResultsRetryAndContinue()
        {
            using (var console = GameRunner.CaptureConsole())
            {
                GameRunner.Start();
                GameRunner.Press(Keys.Enter);
                Assert.Equal(Text("LOAD_COMPLETE_TITLE"), GameRunner.Section<LoadingSection>().Layout.Title);
                GameRunner.Frame();
                Assert.NotNull(GameRunner.Section<StageSection>());
                ArcadeGameData round = (ArcadeGameData)GameManager.CurrentGame;
                Stage stage = round.Stage;

                // Attacking with Z: the first kill adds the zombie's score.
                for (int i = 0; i < 1000 && round.EnemiesKilled == 0; i++)
                    GameRunner.Press(Keys.Z);
                Enemy killed = stage.Enemies.Single(e => e.State == Enemy.EnemyState.Dead);
                Assert.Equal(500, killed.Score);
                Assert.Equal(killed.Score, round.Score.Score);

                // Left alone, the player dies: the round is finished and its score recorded.
                RunUntilDead(stage.Player);
                Assert.Equal(StageState.Finished, stage.StageState);
                Assert.Contains(GameScoreManager.Instance.AggregateHighscores(ScorePeriod.All), s => s.Score == round.Score.Score);
                GameRunner.Run(3100);
                string shown = console.ToString();
                Assert.Contains("[layout] " + Text("LOADING_TITLE"), shown);
                Assert.Contains("[text] " + Text("WAVE_KICK_OFF"), shown);
                Assert.Contains("[text] " + GameMath.LongToString(round.Score.Score, "#,0"), shown);
                Assert.Contains("[text] " + InputManager.GetInputGlyph(InputManager.MenuInputCodes.Interact) + Text("RETRY") + "  "
                    + InputManager.GetInputGlyph(InputManager.MenuInputCodes.Cancel) + Text("EXIT") + "  "
                    + InputManager.GetInputGlyph(InputManager.MenuInputCodes.Secondary) + Text("SHOP"), shown);

                // Retry: a new round of the same setup from wave 1.
                ArcadeGameData retry = Play();
                Assert.NotSame(round, retry);
                Assert.Equal(StageState.WaveStarting, retry.Stage.StageState);
                Assert.Equal(0, retry.CurrentWave);

                // Continue: back to the main menu, the game cleared.
                RunUntilDead(retry.Stage.Player);
                GameRunner.Run(3100);
                GameRunner.Press(Keys.Escape);
                Assert.NotNull(GameRunner.Section<MainMenuSection>());
                Assert.Null(GameManager.CurrentGame);
            }
        }

        /// <summary>
        /// The final post-process pass made with a texture alone has no stage: it keeps the health
        /// ratio at full and its flash at none.
        /// </summary>
        [Fact]
        public void FinalSceneWithoutAStageStaysAtFullHealth()
        {
            GameRunner.Start();
            var scene = new ZombieFootball.Scenes.ANFinalScene(null);
            scene.Update();
            Assert.Equal(new[] { 1f, 0f }, scene.PostProcess.Material.FloatParameters);
        }

        // Wave end condition and bonus

        /// <summary>
        /// Kick-off with every zombie killed as it spawns: the wave plays on while its length has
        /// not passed or an enemy is alive, ends on the first frame with neither, and adds
        /// (time bonus + 10000) x score factor, the time bonus losing 300 for each whole second
        /// over the length, down to 0.
        /// </summary>
        [Theory]
        [InlineData(0, 25000)]
        [InlineData(20500, 19000)]
        [InlineData(60000, 10000)]
        public void WaveEndsWhenNoEnemyIsAliveAfterItsLength(int overTime, int bonus)
        {
            Stage stage = StartRound();
            ArcadeGameData round = (ArcadeGameData)GameManager.CurrentGame;
            int total = -1;
            round.OnWaveEnd += (wave, time, timeScore, waveEndScore, scoreFactor, totalScore) => total = totalScore;
            while (stage.StageState == StageState.WaveStarting)
                GameRunner.Frame();
            Enemy straggler = Spawn(stage, Dummy, 9, 4);
            WaveInstance wave = stage.WaveInstance;

            long score = 0;
            while (stage.StageState == StageState.Playing)
            {
                long time = stage.Timer.TimeSince(wave.WaveStartTime);
                Assert.True(time <= wave.Length + overTime + GameRunner.FrameMs);
                foreach (Enemy enemy in stage.Enemies.Where(e => e.IsAlive && (e != straggler || time > wave.Length + overTime)).ToList())
                    enemy.Damage(int.MaxValue);
                score = round.Score.Score;
                GameRunner.Frame();
            }

            Assert.Equal(StageState.WaveEnded, stage.StageState);
            Assert.True(stage.Timer.TimeSince(wave.WaveStartTime) > wave.Length + overTime);
            Assert.Equal(bonus, total);
            Assert.Equal(score + bonus, round.Score.Score);
        }

        // Period scaling

        /// <summary>
        /// After the last group the waves repeat from the first, with enemies that have 25% more
        /// life, 5% more speed, 10% more fire rate, 15% more damage and 50% more score each period.
        /// </summary>
        [Theory]
        [InlineData(0, 1000, 500, 1f, 1f, 1f)]
        [InlineData(1, 1250, 750, 1.05f, 1.1f, 1.15f)]
        [InlineData(2, 1500, 1000, 1.1f, 1.2f, 1.3f)]
        public void LaterPeriodsRepeatTheWavesWithTougherEnemies(int period, int health, int score, float speed, float fireRate, float damage)
        {
            Stage stage = StartRound();
            WaveManager waves = stage.WaveManager;
            for (int i = 0; i < period * waves.WavesPerPeriod; i++)
                waves.NextWave();

            Assert.Equal(period, waves.FullPeriods);
            Assert.Equal(0, waves.WaveInPeriod);
            Assert.Equal("WAVE_KICK_OFF", stage.WaveInstance.WaveName);
            Enemy zombie = Spawn(stage, EnemyAttributesManager.GetAttributes("Zombie"), 9, 4);
            Assert.Equal(health, zombie.Health);
            Assert.Equal(score, zombie.Score);
            Assert.Equal(speed, stage.WaveInstance.SpeedFactor, 4);
            Assert.Equal(fireRate, stage.WaveInstance.FireRateFactor, 4);
            Assert.Equal(damage, stage.WaveInstance.DamageFactor, 4);
        }

        // Spawn placement

        /// <summary>
        /// A spawn entry gives one enemy each interval from its from time to its to time, at a
        /// random point of its box (0..1 over the arena); a box with no point 2.5 away from the
        /// player still gets its enemy, at the last point drawn.
        /// </summary>
        [Theory]
        [InlineData(0.9f, 0f, 1f, 0.2f)]
        [InlineData(0.45f, 0.45f, 0.55f, 0.55f)]
        public void SpawnsComeEachIntervalInsideTheirBox(float minX, float minY, float maxX, float maxY)
        {
            Stage stage = StartRound();
            Wave wave = Wave.Parse(XElement.Parse(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                "<Wave length='5000' name='WAVE_KICK_OFF'><Spawn enemy='Zombie' interval='1000' from='300' to='1400' " +
                "minPos='{0},{1}' maxPos='{2},{3}' /></Wave>", minX, minY, maxX, maxY)));
            WaveInstance instance = new WaveInstance(new WaveModifier(1, 1, 1, 1, 1), wave);
            instance.Start(stage.Timer.TotalTime);

            var spawnTimes = new System.Collections.Generic.List<long>();
            while (stage.Timer.TimeSince(instance.WaveStartTime) < 2500)
            {
                int count = stage.Enemies.Count;
                instance.Update(stage);
                if (stage.Enemies.Count > count)
                {
                    spawnTimes.Add(stage.Timer.TimeSince(instance.WaveStartTime));
                    Vector2 position = stage.Enemies.Last().Position;
                    Assert.InRange(position.X, (minX - 0.5f) * GameGlobals.ArenaSize.X, (maxX - 0.5f) * GameGlobals.ArenaSize.X);
                    Assert.InRange(position.Y, (minY - 0.5f) * GameGlobals.ArenaSize.Y, (maxY - 0.5f) * GameGlobals.ArenaSize.Y);
                }
                GameRunner.Frame();
            }

            Assert.Equal(2, spawnTimes.Count);
            Assert.InRange(spawnTimes[0], 300, 300 + GameRunner.FrameMs);
            Assert.InRange(spawnTimes[1] - spawnTimes[0], 1000, 1000 + GameRunner.FrameMs);
        }

        // Enemy damage and death

        /// <summary>
        /// Damage short of the health leaves the enemy alive; damage that reaches it kills once:
        /// the kill and the enemy's score count once, and the body goes 8 seconds later.
        /// </summary>
        [Fact]
        public void LethalDamageKillsOnceAndTheBodyGoesAfterEightSeconds()
        {
            Stage stage = StartRound();
            ArcadeGameData round = (ArcadeGameData)GameManager.CurrentGame;
            Enemy zombie = Spawn(stage, EnemyAttributesManager.GetAttributes("Zombie"), 9, 4);

            zombie.Damage(999);
            Assert.True(zombie.IsAlive);
            Assert.Equal(1, zombie.Health);
            zombie.Damage(1);
            zombie.Damage(1000);
            Assert.Equal(Enemy.EnemyState.Dead, zombie.State);
            Assert.Equal(1, round.EnemiesKilled);
            Assert.Equal(500, round.Score.Score);

            GameRunner.Run(7900);
            Assert.Contains(zombie, stage.Enemies);
            GameRunner.Run(200);
            Assert.DoesNotContain(zombie, stage.Enemies);
        }

        /// <summary>
        /// An enemy with the player in range attacks after half its fire interval: a bite hits at
        /// once, a suicide attack hits and kills the attacker, a shot flies to the player; the
        /// player's protection scales the damage.
        /// </summary>
        [Theory]
        [InlineData("Zombie", 0.9f, 60, true)]
        [InlineData("Boomer", 1f, 250, false)]
        [InlineData("Spitter", 5f, 100, true)]
        public void EnemyInRangeDamagesThePlayer(string name, float distance, int damage, bool attackerAlive)
        {
            Stage stage = StartRound();
            Player player = stage.Player;
            Enemy enemy = Spawn(stage, EnemyAttributesManager.GetAttributes(name), distance, 0);
            int health = player.Attributes.Health;

            for (int i = 0; i < 150 && player.Attributes.Health == health; i++)
                GameRunner.Frame();

            Assert.Equal(health - (int)(damage * player.Attributes.Protection), player.Attributes.Health);
            Assert.Equal(attackerAlive, enemy.IsAlive);
        }
    }
}
