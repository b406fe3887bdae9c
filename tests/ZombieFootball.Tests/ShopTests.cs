/*
 * Checks the upgrade shop. LoadShop writes shop_data.xml with the chosen attributes, and Reload
 * drops the ShopManager singleton so the next Instance reads that file as on a new run. Tests then
 * buy through the shop screen or call Upgrade and UpgradePrice directly. They check money, levels,
 * saving and the awards unlocked. GameRunner.Start runs first in each test, before the file is
 * written.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Quasar.GameUtils.Awards;
using Quasar.GameUtils.Storage;
using Xunit;
using ZombieFootball.Logic.Mode.Arcade;
using ZombieFootball.Sections;
using ZombieFootball.Template.Controls;
using static ZombieFootball.Logic.Mode.Arcade.ShopManager;

namespace ZombieFootball.Tests
{
    public class ShopTests
    {
        /// <summary>Writes shop_data.xml with the given attributes and makes ShopManager load it.</summary>
        static ShopManager LoadShop(string attributes)
        {
            using (var store = IsolatedStorageFile.GetUserStoreForDomain())
            using (var writer = new StreamWriter(store.OpenFile("shop_data.xml", FileMode.Create)))
                writer.Write("<Shop " + attributes + " />");
            // Reload is needed because an existing instance keeps its loaded state and would not
            // see the new file.
            return Reload();
        }

        /// <summary>Drops the singleton, so the next Instance loads shop_data.xml as on a new run.</summary>
        static ShopManager Reload()
        {
            GameRunner.DropInstance<ShopManager>();
            return ShopManager.Instance;
        }

        [Fact]
        public void ShopFromMainMenuBuysHealthThenSaysNotEnoughMoneyAndKeepsWhatWasBought()
        {
            GameRunner.Start();
            LoadShop("money=\"5000\"");
            using (var console = GameRunner.CaptureConsole())
            {
                // Down, Enter opens Shop, the second main menu item.
                GameRunner.Press(Keys.Down);
                GameRunner.Press(Keys.Enter);
                var shop = GameRunner.Section<ShopSection>().Layout.Controls.OfType<Shop>().Single();
                Assert.Equal(7, shop.Items.Count);
                Assert.Contains("[text] Money: 5,000", console.ToString());

                // Down selects Health. Buying it at level 0 costs 2000, so money goes from 5000 to
                // 3000, and the row then shows level 1 with the next price of 4000.
                GameRunner.Press(Keys.Down);
                Assert.Equal(ShopCategory.Health, shop.CurrentItem.Category);
                GameRunner.Press(Keys.Enter);
                Assert.Equal(3000, ShopManager.Instance.Money);
                Assert.Contains("[text] Health  Level 1  4,000", console.ToString());
                Assert.Contains("[text] Money: 3,000", console.ToString());

                // The next Health level costs 4000, more than the 3000 left, so a message appears.
                // Enter closes it, and Escape returns to the main menu.
                GameRunner.Press(Keys.Enter);
                Assert.Contains("[message] D'oh!: You do not have enough money for this upgrade.", console.ToString());
                GameRunner.Press(Keys.Enter);
                GameRunner.Press(Keys.Escape);
                Assert.NotNull(GameRunner.Section<MainMenuSection>());
            }

            // The reload shows that the purchase was saved to shop_data.xml.
            var saved = Reload();
            Assert.Equal(3000, saved.Money);
            Assert.Equal(1, saved.HealthLevel);
        }

        [Fact]
        public void ShopMovesInTwoColumns()
        {
            GameRunner.Start();
            GameRunner.Press(Keys.Down);
            GameRunner.Press(Keys.Enter);
            var shop = GameRunner.Section<ShopSection>().Layout.Controls.OfType<Shop>().Single();

            // Trace from index 0: Up and Down step by two and stop at the ends (6 stays at 6, and
            // 5 stays at 5 since 7 is past the seven items). Left and Right step by one: 5 to 6,
            // then back to 5.
            var keys = new[] { Keys.Down, Keys.Down, Keys.Down, Keys.Down, Keys.Up, Keys.Right, Keys.Down, Keys.Right, Keys.Left };
            var indices = keys.Select(k => { GameRunner.Press(k); return shop.CurrentIndex; });
            Assert.Equal(new[] { 2, 4, 6, 6, 4, 5, 5, 6, 5 }, indices.ToArray());
        }

        [Theory]
        [InlineData("healthLevel", (int)ShopCategory.Health, 0, 2000)]
        [InlineData("healthLevel", (int)ShopCategory.Health, 3, 11000)]
        [InlineData("secondarySkillLevel", (int)ShopCategory.SecondarySkill, 2, 5500)]
        [InlineData("protectionLevel", (int)ShopCategory.Protection, 5, -1)]
        public void UpgradePriceFollowsCategoryAndLevel(string attribute, int category, int level, int price)
        {
            GameRunner.Start();
            var shop = LoadShop(attribute + "=\"" + level + "\"");
            // Prices: Health at level 0 costs 2000 and at level 3 costs 11000, SecondarySkill at
            // level 2 costs 5500, and Protection at level 5 gives -1.
            Assert.Equal(price, shop.UpgradePrice((ShopCategory)category));
        }

        [Theory]
        [InlineData("money=\"100000\" healthLevel=\"5\"", 5, 100000)] // max level
        [InlineData("money=\"1999\"", 0, 1999)] // not enough money
        public void RefusedUpgradeKeepsMoneyAndLevel(string data, int level, int money)
        {
            GameRunner.Start();
            var shop = LoadShop(data);
            // Level 5 refuses despite 100000 money, and 1999 is below the 2000 price of level 0.
            // In both cases money, level and awards stay unchanged.
            Assert.False(shop.Upgrade(ShopCategory.Health, PlayerIndex.One));
            Assert.Equal(level, shop.HealthLevel);
            Assert.Equal(money, shop.Money);
            Assert.DoesNotContain(AwardManager.Instance.Awards, a => a.Unlocked);
        }

        [Fact]
        public void ShopDataRoundTripsAndWaitsWhileSavingIsOff()
        {
            GameRunner.Start();
            var shop = LoadShop("money=\"9000\" protectionLevel=\"1\" throwComboLevel=\"2\" dashLevel=\"3\" healthLevel=\"4\" primarySkillLevel=\"5\" secondarySkillLevel=\"0\" chargeLevel=\"0\"");
            var categories = new[] { ShopCategory.Protection, ShopCategory.ThrowCombo, ShopCategory.Dash, ShopCategory.Health, ShopCategory.PrimarySkill, ShopCategory.SecondarySkill, ShopCategory.Charge };
            // Each attribute maps to its category's level, in the order of the categories array.
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 0, 0 }, categories.Select(shop.CategoryLevel).ToArray());

            StorageManager.Instance.SaveEnabled = false; // as during a round
            try
            {
                // The purchase succeeds in memory, but with saving off a reload still reads 9000.
                Assert.True(shop.Upgrade(ShopCategory.Charge, PlayerIndex.One));
                Assert.Equal(9000, Reload().Money);
            }
            finally
            {
                StorageManager.Instance.SaveEnabled = true;
            }

            var loaded = Reload();
            // Once saving is on again, the pending data is written: Charge at level 0 cost 2000
            // (9000 to 7000), and its level is now 1.
            Assert.Equal(7000, loaded.Money);
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 0, 1 }, categories.Select(loaded.CategoryLevel).ToArray());
        }

        [Theory]
        [InlineData("", "first_timer")]
        [InlineData("healthLevel=\"4\"", "first_timer specialized")]
        [InlineData("healthLevel=\"4\" protectionLevel=\"5\" throwComboLevel=\"5\" dashLevel=\"5\" chargeLevel=\"5\" primarySkillLevel=\"5\" secondarySkillLevel=\"5\"", "first_timer shop_addict specialized")]
        public void UpgradeUnlocksTheShopAwards(string levels, string awards)
        {
            GameRunner.Start();
            // Trace: any upgrade unlocks first_timer. Raising Health from 4 to 5 also unlocks
            // specialized. With every other category already at 5, shop_addict unlocks too.
            var shop = LoadShop("money=\"100000\" " + levels);
            Assert.True(shop.Upgrade(ShopCategory.Health, PlayerIndex.One));
            // Ordinal ordering puts the ids in the alphabetical order of the expected list.
            var unlocked = AwardManager.Instance.Awards.Where(a => a.Unlocked).Select(a => a.Id).OrderBy(id => id, StringComparer.Ordinal);
            Assert.Equal(awards.Split(' '), unlocked.ToArray());
        }
    }
}
