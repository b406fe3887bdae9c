/*
 * Plays arcade rounds to check item drops, shop upgrades and the primary and secondary skills.
 * StartRound gives each test a fresh game and stage, optionally after buying shop levels in the
 * main menu. The test then spawns motionless high-health dummies at fixed positions, hands the
 * player a skill or drop, and advances game time with GameRunner.Run, holding keys where needed.
 * Lifetimes are bracketed by running to 100 ms before the expected end, checking the entity is
 * still there, then running 200 ms more and checking it is gone. The ShopManager singleton is
 * process-wide, so it is dropped before every start and again in Dispose.
 */
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Quasar.GameUtils.Logic.Mode;
using Xunit;
using ZombieFootball.Logic;
using ZombieFootball.Logic.Mode.Arcade;
using ZombieFootball.Logic.Waves;
using ZombieFootball.Sections;

namespace ZombieFootball.Tests
{
    /// <summary>
    /// xUnit makes a new instance for each test and calls Dispose after it, so the clean-up below
    /// runs once per test.
    /// </summary>
    public class PowerUpTests : System.IDisposable
    {
        /// <summary>A zombie that stands still, never attacks and takes a lot of damage.</summary>
        static readonly EnemyAttributes Dummy = EnemyAttributes.Parse(XElement.Parse(
            "<Enemy name='Dummy' ai='0' health='100000' texture='Zombie' animation='Zombie' walkSpeed='0' " +
            "appearSound='' dieSound='' growlSound='' score='0' />"));

        /// <summary>
        /// Parsed from an element with no attributes. The exact health sums below expect spawned
        /// dummies to keep the values given above.
        /// </summary>
        static readonly EnemyModifier NoModifier = EnemyModifier.Parse(new XElement("Modifier"));

        /// <summary>
        /// A first start with an empty shop (the shop is loaded once per process, so it is loaded
        /// again from the cleared storage), then Play from the main menu: the round's stage, still
        /// in its kick-off countdown, the player at the centre.
        /// </summary>
        static Stage StartRound(System.Action inMainMenu = null)
        {
            GameRunner.DropInstance<ShopManager>();
            GameRunner.Start();
            // Runs after the start but before Play, so shop levels bought here are already in
            // place when the round's player is built.
            if (inMainMenu != null)
                inMainMenu();
            // Enter on the first main-menu button starts Play.
            GameRunner.Press(Keys.Enter);
            // Allows up to 100 frames for the stage section to load. If it never loads, the loop
            // just ends and the line after it fails.
            for (int i = 0; i < 100 && GameRunner.Section<StageSection>() == null; i++)
                GameRunner.Frame();
            Stage stage = ((ArcadeGameData)GameManager.CurrentGame).Stage;
            // One frame more, after which the stage must still be in its WaveStarting state.
            GameRunner.Frame();
            Assert.Equal(StageState.WaveStarting, stage.StageState);
            return stage;
        }

        /// <summary>
        /// Leaves a round still in play (its stage section enables saving again when it goes) and
        /// the shop levels bought here, so neither reaches the other tests.
        /// </summary>
        public void Dispose()
        {
            if (GameRunner.Section<StageSection>() != null)
            {
                // GoToMainMenu only marks the switch, which takes place in the next MainLoop;
                // hence the frame that follows.
                GameRunner.Game.GoToMainMenu();
                GameRunner.Frame();
            }
            GameRunner.DropInstance<ShopManager>();
        }

        static void Upgrade(ShopManager.ShopCategory category, int levels)
        {
            // The money is added first so that each of the levels calls to Upgrade for player one
            // can be paid for.
            ShopManager.Instance.IncMoney(1000000);
            for (int i = 0; i < levels; i++)
                ShopManager.Instance.Upgrade(category, PlayerIndex.One);
        }

        static Enemy Spawn(Stage stage, float x, float y)
        {
            stage.SpawnEnemy(Dummy, new Vector2(x, y), NoModifier);
            // The new dummy is taken to be the last enemy in the list.
            return stage.Enemies[stage.Enemies.Count - 1];
        }

        /// <summary>Kills zombies at (x, y) until one drops an item of the type; the other drops go.</summary>
        static ItemDrop KillUntilDrop(Stage stage, ItemDrop.DropType type, float x, float y)
        {
            while (true)
            {
                // A drop from this kill, if there is one, sits at index count.
                int count = stage.ItemDrops.Count;
                Spawn(stage, x, y).Damage(100000);
                if (stage.ItemDrops.Count > count && stage.ItemDrops[count].ItemType == type)
                    return stage.ItemDrops[count];
                // A drop of another type is removed so that walking over it cannot change money or
                // health.
                if (stage.ItemDrops.Count > count)
                    stage.RemoveDropItem(stage.ItemDrops[count]);
                // One frame passes between tries. The loop only ends when a drop of the wanted
                // type appears.
                GameRunner.Frame();
            }
        }

        [Fact]
        public void KilledZombiesDropItemsThatThePlayerPicksUpByWalkingOverThem()
        {
            Stage stage = StartRound();
            Player player = stage.Player;

            // The money lies 1.5 to the player's right, so running 600 ms with Right walks over
            // it.
            ItemDrop money = KillUntilDrop(stage, ItemDrop.DropType.Money, 1.5f, 0.1f);
            GameRunner.Run(600, Keys.Right);
            Assert.True(money.Released);
            // The shop started out empty, so 100 is exactly one money pick-up.
            Assert.Equal(100, ShopManager.Instance.Money);

            // 1000 - 400 = 600, and one health pick-up brings it to 850, so a drop heals 250. A
            // second would give 1100, but the check expects 1000, the maximum.
            player.Attributes.IncHealth(-400);
            ItemDrop health = KillUntilDrop(stage, ItemDrop.DropType.Health, player.Position.X - 1.5f, player.Position.Y + 0.1f);
            GameRunner.Run(600, Keys.Left);
            Assert.True(health.Released);
            Assert.Equal(850, player.Attributes.Health);
            health = KillUntilDrop(stage, ItemDrop.DropType.Health, player.Position.X + 1.5f, player.Position.Y + 0.1f);
            GameRunner.Run(600, Keys.Right);
            Assert.Equal(1000, player.Attributes.Health);

            // Placed 1.6 from the player along Y and reached by holding Up.
            ItemDrop skill = KillUntilDrop(stage, ItemDrop.DropType.SecondarySkill, player.Position.X, player.Position.Y + 1.6f);
            GameRunner.Run(600, Keys.Up);
            Assert.True(skill.Released);
            Assert.True(player.HasSecondaryPowerUp);
            Assert.Equal(skill.SecondarySkillType, player.SecondaryPowerUp);

            // The money is saved once the round is over and left.
            player.Damage(stage.Enemies[0], EnemyAttributesManager.GetAttributes("Zombie").Attacks[0], 100000);
            GameRunner.Run(3500);
            GameRunner.Press(Keys.Escape);
            GameRunner.Frame();
            Assert.Null(GameRunner.Section<StageSection>());
            // The shop file in the domain's isolated storage must now hold the 100 picked up.
            using (var store = IsolatedStorageFile.GetUserStoreForDomain())
            using (var file = store.OpenFile("shop_data.xml", FileMode.Open))
                Assert.Equal("100", XDocument.Load(file).Root.Attribute("money").Value);
        }

        [Fact]
        public void ADropLeftLyingGoesAfterFifteenSeconds()
        {
            // The player must outlast the zombies of the first wave meanwhile.
            Stage stage = StartRound(() => Upgrade(ShopManager.ShopCategory.Protection, 5));
            // Placed at (5, 4), away from where the player stands, so it is not picked up.
            ItemDrop drop = KillUntilDrop(stage, ItemDrop.DropType.Score, 5, 4);

            // The drop is still there at 14.9 s and gone by 15.1 s.
            GameRunner.Run(14900);
            Assert.Contains(drop, stage.ItemDrops);
            GameRunner.Run(200);
            Assert.DoesNotContain(drop, stage.ItemDrops);
        }

        [Fact]
        public void ShopLevelsReachThePlayerThroughItsAttributes()
        {
            Stage stage = StartRound(() =>
            {
                Upgrade(ShopManager.ShopCategory.Protection, 2);
                Upgrade(ShopManager.ShopCategory.ThrowCombo, 1);
                Upgrade(ShopManager.ShopCategory.Dash, 3);
                Upgrade(ShopManager.ShopCategory.Health, 4);
                Upgrade(ShopManager.ShopCategory.Charge, 5);
            });
            PlayerAttributes a = stage.Player.Attributes;

            // Health is 1000 in a round with no upgrades (see the pick-up test), and four Health
            // levels make it 2000.
            Assert.Equal(2000, a.MaxHealth);
            Assert.Equal(3, a.MaxThrowCombo);
            // Compared exactly, so the game's dash speed must be this same float product.
            Assert.Equal(6.5f * 1.3f, a.DashSpeed);
            Assert.Equal(1437, a.DashDuration);
            Assert.Equal(862, a.DashTiredDuration);
            Assert.Equal(0.3f, a.DashProtection);
            Assert.Equal(7, a.MaxCharge);
            Assert.Equal(0.15f, a.ChargeProtection);
            // At Protection level 2, 100 damage takes only 75 off, so a quarter of the damage is
            // kept off.
            stage.Player.Damage(Spawn(stage, 5, 0), EnemyAttributesManager.GetAttributes("Zombie").Attacks[0], 100);
            Assert.Equal(2000 - 75, a.Health);
        }

        /// <summary>
        /// The primary skill picked up, used with A at the centre: a zombie just inside its reach
        /// loses damage x hits by the time the skill ends, one just outside keeps its health.
        /// </summary>
        [Theory]
        [InlineData((int)PrimaryPowerUpType.Bomb, 0, 2.5f, 1250, 1, 0)]
        [InlineData((int)PrimaryPowerUpType.TimeBomb, 2, 3f, 2750, 1, 4000)]
        [InlineData((int)PrimaryPowerUpType.Molotov, 0, 3.5f, 75, 20, 5000)]
        [InlineData((int)PrimaryPowerUpType.TeslaTurret, 1, 2f, 900, 30, 7500)]
        public void AreaSkillsHurtTheZombiesInTheirReachUntilTheyEnd(int type, int level, float reach, int damage, int hits, int duration)
        {
            Stage stage = StartRound(() => Upgrade(ShopManager.ShopCategory.PrimarySkill, level));
            // These positions assume the player stands at (0, 0): one dummy is 0.2 inside the
            // reach along X, the other 0.2 beyond it along Y.
            Enemy inside = Spawn(stage, reach - 0.2f, 0), outside = Spawn(stage, 0, -reach - 0.2f);
            stage.Player.PickUpPrimarySkill((PrimaryPowerUpType)type);

            GameRunner.Press(Keys.A);
            // The Bomb row has duration 0 and only gets the final check. For the other rows, the
            // entity must still be there 100 ms before its end.
            if (duration > 0)
            {
                GameRunner.Run(duration - 100);
                Assert.Single(stage.PowerUpEntities);
            }
            GameRunner.Run(200);

            Assert.Empty(stage.PowerUpEntities);
            // For example, the TeslaTurret row takes off 900 x 30 = 27000, leaving 73000; the
            // Molotov row takes off 75 x 20 = 1500.
            Assert.Equal(100000 - damage * hits, inside.Health);
            Assert.Equal(100000, outside.Health);
        }

        [Fact]
        public void MissilesFlyOneToEachOfTheNearestZombiesAndHitThemOnce()
        {
            Stage stage = StartRound();
            // Distances from (0, 0) are 1.5, 2.5, 3.5 and 4.5, and the three missiles go to the
            // first three.
            Enemy[] zombies = { Spawn(stage, 1.5f, 0), Spawn(stage, 0, 2.5f), Spawn(stage, -3.5f, 0), Spawn(stage, 4.5f, 0) };
            stage.Player.PickUpPrimarySkill(PrimaryPowerUpType.Missiles);

            GameRunner.Press(Keys.A);
            Assert.Equal(3, stage.PowerUpEntities.Count);
            GameRunner.Run(1500);

            Assert.Empty(stage.PowerUpEntities);
            // Each zombie that is hit loses 2000 once, and the farthest keeps 100000.
            Assert.Equal(new[] { 98000, 98000, 98000, 100000 }, zombies.Select(z => z.Health));
        }

        [Fact]
        public void AProximityMineArmsAfterItsDelayAndBlowsUpTheZombiesAroundTheOneThatStepsNear()
        {
            Stage stage = StartRound();
            // Distances from (0, 0) are 0.8, 1.3 and 1.8.
            Enemy trigger = Spawn(stage, 0.8f, 0), near = Spawn(stage, -1.3f, 0), far = Spawn(stage, 0, 1.8f);
            stage.Player.PickUpPrimarySkill(PrimaryPowerUpType.ProximityMine);

            GameRunner.Press(Keys.A);
            // Nothing has happened by 1.4 s; by 1.6 s the blast has come.
            GameRunner.Run(1400);
            Assert.Equal(100000, trigger.Health);
            GameRunner.Run(200);

            Assert.Empty(stage.PowerUpEntities);
            // The trigger and the near dummy lose 1250 each, and the one at 1.8 is untouched.
            Assert.Equal(new[] { 98750, 98750, 100000 }, new[] { trigger.Health, near.Health, far.Health });
        }

        [Fact]
        public void ATurretShootsTheNearestZombieEveryQuarterSecondUntilItEnds()
        {
            Stage stage = StartRound();
            // The target is 3 away and the other dummy 5 away, so the nearer one is the target.
            Enemy target = Spawn(stage, 3, 0), other = Spawn(stage, -5, 0);
            stage.Player.PickUpPrimarySkill(PrimaryPowerUpType.Turret);

            GameRunner.Press(Keys.A);
            // At 3.9 s the turret is still up, and at 4.7 s every entity is gone. 16 shots over
            // about 4 s is one every 250 ms.
            GameRunner.Run(3900);
            Assert.Contains(stage.PowerUpEntities, p => p.PowerUpType == PowerUpEntity.EntityType.Turret);
            GameRunner.Run(800);

            // 16 shots, each removed when it hits.
            Assert.Empty(stage.PowerUpEntities);
            Assert.Equal(100000 - 16 * 500, target.Health);
            Assert.Equal(100000, other.Health);
        }

        [Fact]
        public void HealthRegenHealsThePlayerEveryQuarterSecondForTenSeconds()
        {
            Stage stage = StartRound();
            // 1000 - 800 = 200.
            stage.Player.Attributes.IncHealth(-800);
            stage.Player.PickUpSecondarySkill(SecondaryPowerUpType.HealthRegen);

            GameRunner.Press(Keys.S);
            GameRunner.Run(990);
            // Four heals of 15 have landed by 990 ms.
            Assert.Equal(200 + 4 * 15, stage.Player.Attributes.Health);
            // At 990 + 8900 = 9890 ms the effect is still there, and at 10090 ms it is gone.
            GameRunner.Run(8900);
            Assert.Single(stage.PowerUpEntities);
            GameRunner.Run(200);
            Assert.Empty(stage.PowerUpEntities);
        }

        [Fact]
        public void AnIceShieldFreezesTheZombiesAroundThePlayerUntilItMelts()
        {
            Stage stage = StartRound();
            // The dummy 3 from (0, 0) must be frozen within 300 ms; the one at 3.5 must not be.
            Enemy near = Spawn(stage, 3, 0), far = Spawn(stage, -3.5f, 0);
            stage.Player.PickUpSecondarySkill(SecondaryPowerUpType.IceShield);

            GameRunner.Press(Keys.S);
            GameRunner.Run(300);
            Assert.True(near.IsFrozen);
            Assert.False(far.IsFrozen);
            // At 300 + 7100 = 7400 ms the shield is still there, and at 7600 ms it is gone.
            GameRunner.Run(7100);
            Assert.Single(stage.PowerUpEntities);
            GameRunner.Run(200);
            Assert.Empty(stage.PowerUpEntities);
        }

        [Theory]
        [InlineData((int)SecondaryPowerUpType.FakePlayer, 0, 2f, 4000)]
        [InlineData((int)SecondaryPowerUpType.FakeBomb, 2, 0f, 5000)]
        public void DecoysLastTheirLifespan(int type, int level, float speed, int lifespan)
        {
            Stage stage = StartRound(() => Upgrade(ShopManager.ShopCategory.SecondarySkill, level));
            stage.Player.PickUpSecondarySkill((SecondaryPowerUpType)type);

            GameRunner.Press(Keys.S);
            PowerUpEntity decoy = stage.PowerUpEntities.Single();
            // The length of the decoy's speed vector must match to three decimal places: the fake
            // player moves at 2, and the fake bomb at level 2 does not move.
            Assert.Equal(speed, decoy.Speed.Length(), 3);
            GameRunner.Run(lifespan - 100);
            Assert.Single(stage.PowerUpEntities);
            GameRunner.Run(200);
            Assert.Empty(stage.PowerUpEntities);
        }
    }
}
