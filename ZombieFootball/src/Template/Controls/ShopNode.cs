/*
 * Builds its text meshes once, in the constructor, and afterwards only rewrites their strings: one
 * mesh per shop item present at construction, then the focused-item line and the money line.
 * DoUpdate reads shop.Items by the same index as itemTexts, so it expects the shop's item count to
 * stay the same after the node is created. Money comes from ShopManager.Instance, not from the
 * shop passed in.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Quasar;
using Quasar.GameUtils.Template;
using Quasar.Global;
using Quasar.Language;
using Quasar.Meshes.Text;
using ZombieFootball.Logic.Mode.Arcade;

namespace ZombieFootball.Template.Controls
{
    /// <summary>
    /// Draws the Shop control: one line per upgrade (title, level and next price) in the shop's
    /// columns, the focused upgrade with its description, and the money. The texts are refreshed
    /// every update, so a purchase or a move shows at once.
    /// </summary>
    class ShopNode : RenderItem
    {
        private Shop shop;
        private List<TextMesh> itemTexts = new List<TextMesh>();
        private TextMesh currentText;
        private TextMesh moneyText;

        public ShopNode(Shop shop)
        {
            this.shop = shop;

            for (int i = 0; i < shop.Items.Count; i++)
            {
                // Items fill each row left to right before moving down; with, say, NUM_COLUMNS 2,
                // item 3 lands in column 1, row 1, at x = -500 + 520 = 20 and y = 200 - 60 = 140.
                int column = i % Shop.NUM_COLUMNS;
                int row = i / Shop.NUM_COLUMNS;
                TextMesh text = new TextMesh(GameTemplate.StandardFont,
                    new TextDrawProperties(1f, new Vector2(-500f + column * 520f, 200f - row * 60f), HorizontalAlignment.Left), 80);
                itemTexts.Add(text);
                addMesh(text);
            }

            currentText = new TextMesh(GameTemplate.StandardFont,
                new TextDrawProperties(1f, new Vector2(0f, -100f), HorizontalAlignment.Center), 200);
            currentText.Diffuse = GameTemplate.TitleColor;
            addMesh(currentText);

            moneyText = new TextMesh(GameTemplate.StandardFont,
                new TextDrawProperties(1f, new Vector2(0f, -200f), HorizontalAlignment.Center), 40);
            addMesh(moneyText);
        }

        protected override void DoUpdate()
        {
            for (int i = 0; i < itemTexts.Count; i++)
            {
                Shop.ShopItem item = shop.Items[i];
                // Once CanImprove is false, the localized max-level text replaces the price.
                string price = item.CanImprove ? GameMath.IntToString(item.UpgradePrice, "#,0") : LanguageManager.Texts["MAX_LEVEL"];
                itemTexts[i].Text = item.Title + "  " + string.Format(LanguageManager.Texts["LEVEL_{0}"], item.Level) + "  " + price;
            }

            // CurrentItem is read only when the shop has items; with none, currentText keeps
            // whatever it showed before.
            if (shop.Items.Count > 0)
            {
                currentText.Text = "> " + shop.CurrentItem.Title + ": " + shop.CurrentItem.Description;
            }

            moneyText.Text = LanguageManager.Texts["TOTAL_MONEY"] + ": " + GameMath.IntToString(ShopManager.Instance.Money, "#,0");

            base.DoUpdate();
        }
    }
}
