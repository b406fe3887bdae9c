/*
 * Shop menu section. It builds a layout listing the upgrade categories and routes backing out of
 * the shop to the end section. The constructor wires cancel handlers on both the layout and the
 * shop control. It adds the items, then places the button-instruction bar after the shop so the
 * controls are added in that order. Each frame sets the player's presence before running the base
 * section loop.
 */
using Quasar;
using Quasar.Scenes;
using Quasar.GameUtils;
using Quasar.GameUtils.Sections;
using Quasar.GameUtils.Logic.Mode;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using ZombieFootball.Logic;
using ZombieFootball.Scenes;
using Quasar.GUI;
using Quasar.Language;
using Quasar.Textures;
using Quasar.Render;
using ZombieFootball.Logic.Mode.Arcade;
using Quasar.GUI.Controls;
using Quasar.Input;
using Quasar.GUI.Controls.GroupControls;
using Quasar.Global;
using Quasar.GameUtils.Storage;
using Quasar.GameUtils.Logic;
using Quasar.GameUtils.Player;
using Quasar.GameUtils.Awards;
using Quasar.GameUtils.Game;
using ZombieFootball.Template;
using ZombieFootball.Template.Controls;

namespace ZombieFootball.Sections
{
    class ShopSection : GUISection
    {
        private const string MainGroup = "MainGroup";
        private ButtonInstructions instructions;
        Shop shop;

        /// <summary>
        /// The section id comes from the shop entry of the game's section enum. The layout gets an
        /// empty first argument and the translated shop title.
        /// </summary>
        public ShopSection()
            : base((int)ExtendedGameTemplate.ZombieFootballSections.Shop, new Layout("", LanguageManager.Texts["SHOP_TITLE"], ExtendedGameTemplate.Template))
        {
           
            // Cancel on the layout and cancel on the shop both end in Back, so leaving works from
            // either one.
            Layout.OnCancel += LayoutCancel;

            shop = new Shop(Layout);
            shop.OnCancel += ShopCancel;
            shop.OnChange += OnChange;
            // Each item passes the same texture twice, a translated name and a description. Where
            // the text key has a placeholder, the gamepad button glyph is formatted in so the text
            // names the button used for that skill.
            shop.AddItem(TextureManager.Textures["ShopItems/ItemCharged"], TextureManager.Textures["ShopItems/ItemCharged"], LanguageExtender.Translate("CHARGED_ATTACK"), string.Format(LanguageExtender.Translate("CHARGED_ATTACK_DESCRIPTION_{0}"), DefaultXboxGamepadGroup.GetInputGlyph(DefaultXboxGamepadGroup.InputCodes.A)), ShopManager.ShopCategory.Charge);
            shop.AddItem(TextureManager.Textures["ShopItems/ItemDash"], TextureManager.Textures["ShopItems/ItemDash"], LanguageExtender.Translate("DASH"), string.Format(LanguageExtender.Translate("DASH_DESCRIPTION_{0}"), DefaultXboxGamepadGroup.GetInputGlyph(DefaultXboxGamepadGroup.InputCodes.A)), ShopManager.ShopCategory.Dash);
            // The health text has no placeholder and is passed straight through without
            // formatting.
            shop.AddItem(TextureManager.Textures["ShopItems/ItemHealth"], TextureManager.Textures["ShopItems/ItemHealth"], LanguageExtender.Translate("HEALTH"), LanguageExtender.Translate("HEALTH_DESCRIPTION"), ShopManager.ShopCategory.Health);
            shop.AddItem(TextureManager.Textures["ShopItems/ItemPrimarySkill"], TextureManager.Textures["ShopItems/ItemPrimarySkill"], LanguageExtender.Translate("PRIMARY_SKILL"), string.Format(LanguageExtender.Translate("PRIMARY_SKILL_DESCRIPTION_{0}"), DefaultXboxGamepadGroup.GetInputGlyph(DefaultXboxGamepadGroup.InputCodes.Y)), ShopManager.ShopCategory.PrimarySkill);
            shop.AddItem(TextureManager.Textures["ShopItems/ItemSecondarySkill"], TextureManager.Textures["ShopItems/ItemSecondarySkill"], LanguageExtender.Translate("SECONDARY_SKILL"), string.Format(LanguageExtender.Translate("SECONDARY_SKILL_DESCRIPTION_{0}"), DefaultXboxGamepadGroup.GetInputGlyph(DefaultXboxGamepadGroup.InputCodes.B)), ShopManager.ShopCategory.SecondarySkill);
            shop.AddItem(TextureManager.Textures["ShopItems/ItemArmor"], TextureManager.Textures["ShopItems/ItemArmor"], LanguageExtender.Translate("PROTECTION"), LanguageExtender.Translate("PROTECTION_DESCRIPTION_{0}"), ShopManager.ShopCategory.Protection);
            shop.AddItem(TextureManager.Textures["ShopItems/ItemThrow"], TextureManager.Textures["ShopItems/ItemThrow"], LanguageExtender.Translate("THROW"), string.Format(LanguageExtender.Translate("THROW_DESCRIPTION_{0}"), DefaultXboxGamepadGroup.GetInputGlyph(DefaultXboxGamepadGroup.InputCodes.X)), ShopManager.ShopCategory.ThrowCombo);

            Layout.AddControl(shop);

            // Shows only a Back hint, labelled with the translated back text.
            instructions = new ButtonInstructions(Layout);
            instructions.AddInstructions(InputManager.MenuInputCodes.Back, LanguageExtender.Translate("BACK"));

            // Called once during setup, the same handler the shop fires on change.
            OnChange();

            Layout.AddControl(instructions);
        }

        private void OnChange()
        {
        }

        private bool ShopCancel()
        {
            Back();
            return true;
        }

        public bool LayoutCancel(Layout layout, PlayerIndex whoPressed)
        {
            Back();
            return true;
        }

        /// <summary>
        /// Leaving the shop always goes to the end section. It sets the next section id rather than
        /// switching sections directly.
        /// </summary>
        private void Back()
        {
            BaseGame.Instance.NextGameSectionId = (int)ExtendedGameTemplate.ZombieFootballSections.End;
        }

        public override void MainLoop()
        {
            // Presence is set again on every frame, before the base loop runs.
            Quasar.GameUtils.Player.Player.SetPresence((Quasar.GameUtils.Game.GamerPresenceMode)PresenceModes.Arcade_Store);
            base.MainLoop();
        }

        public override void Dispose()
        {
            base.Dispose();
        }
    }
}
