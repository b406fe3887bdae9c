/*
 * Keeps player one's profile name in the "Neutral" config section. Gather records the signed-in
 * name, or an empty string if no one is signed in. Apply signs that name in through
 * NeutralPlatformInterface, or makes up a random name when none is stored.
 */
using System;
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Config;
using Quasar.GameUtils.Storage;
using Quasar.GameUtils.Player;
using Quasar.Global;
using Quasar.GameUtils.Neutral.Game;

namespace Quasar.GameUtils.Neutral.Config
{
    public class NeutralConfigSection : ConfigSection
    {
        const string NEUTRAL = "Neutral";

        const string PLAYER_PROFILE = "Player_Profile";

        public NeutralConfigSection()
            : base(NEUTRAL)
        {
            AddItem(ConfigParameter.CreateStringParameter(PLAYER_PROFILE, ""));
        }

        protected override void Gather()
        {
            // An empty string marks that no player is signed in, and Apply takes it as the cue to
            // generate a name.
            base.GetItem<string>(PLAYER_PROFILE).Value = Player.Player.IsSignedIn(PlayerIndex.One) ? Player.Player.GetPlayerName(PlayerIndex.One) : "";
        }

        public override void Apply()
        {
            base.Apply();

            var playerProfile = base.GetItem<string>(PLAYER_PROFILE).Value;

            if (playerProfile.Length > 0)
                NeutralPlatformInterface.Instance.SignIn(PlayerIndex.One, playerProfile);
            else
            {
                var playerName = "Player" + GameMath.Random.Next(999999).ToString();
                // The generated name is written back into the item, so the section holds the name
                // that was actually signed in.
                base.GetItem<string>(PLAYER_PROFILE).Value = playerName;
                NeutralPlatformInterface.Instance.SignIn(PlayerIndex.One, playerName);
            }
        }


    }
}
