/*
 * Lightweight gamer objects for the neutral platform. NeutralGamer holds only a tag, returns a
 * shared guest avatar and ignores presence calls. NeutralSignedInGamer adds the controller index,
 * always allows online sessions and has no friends.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Game;

namespace Quasar.GameUtils.Neutral.Game
{
    class NeutralGamer : IGamer
    {
        string gamertag;

        public NeutralGamer(string gamertag)
        {
            this.gamertag = gamertag;
        }

        public string Gamertag
        {
            get
            {
                return gamertag;
            }
        }

        public Microsoft.Xna.Framework.Graphics.Texture2D GetTexture()
        {
            // Every gamer gets the same guest avatar, looked up by key in the texture manager
            // whatever its tag.
            return Textures.TextureManager.Textures["HUD/Guest_Avatar"];
        }

        public void SetPresence(GamerPresenceMode presenceMode)
        {
        }

        public void SetPresence(GamerPresenceMode presenceMode, int presenceValue)
        {
        }
    }

    class NeutralSignedInGamer : NeutralGamer, ISignedInGamer
    {
        PlayerIndex playerIndex;

        public NeutralSignedInGamer(PlayerIndex playerIndex, string gamertag) : base(gamertag)
        {
            this.playerIndex = playerIndex;
        }

        public PlayerIndex PlayerIndex
        {
            get
            {
                return playerIndex;
            }
        }

        public bool AllowOnlineSessions
        {
            get
            {
                return true;
            }
        }

        public IEnumerable<IFriendGamer> GetFriends()
        {
            // The yield break makes this an iterator that returns an empty sequence rather than
            // null.
            yield break;
        }
    }
}
