/*
 * Singleton platform layer in which code drives sign-in through SignIn and SignOut, and queries
 * about messaging, the guide and friends return fixed answers. Buying opens the purchase URL with
 * Process.Start. Init must run before Instance is used, because Instance casts the inherited
 * instance field and gives null until then. SignIn and SignOut keep the per-index gamers array and
 * the signedGamers list in step and raise the SignedIn and SignedOut events.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Game;
using Quasar.Global;
using Quasar.GUI;

namespace Quasar.GameUtils.Neutral.Game
{
    public class NeutralPlatformInterface : PlatformInterface
    {
        public static new NeutralPlatformInterface Instance
        {
            get
            {
                return instance as NeutralPlatformInterface;
            }
        }

        public static new void Init(XNAGame game, bool isTrial, string purchaseURL, bool hasAwards)
        {
            // Only the first call creates the instance; later calls are ignored, even if they pass
            // different trial or URL values.
            if (instance == null)
            {
                instance = new NeutralPlatformInterface(isTrial, purchaseURL);
            }
        }

        bool isTrial;
        string purchaseURL;

        public override void ShowSignIn(int paneCount, bool onlineOnly)
        {
        }

        public override void Update()
        {
        }

        public override bool CanSendMessages(PlayerIndex who)
        {
            return true;
        }

        public override bool SendToFriends(PlayerIndex who, string message)
        {
            return true;
        }

        public override bool IsGuideVisible
        {
            get { return false; }
        }

        public override bool HasMessaging
        {
            get { return false; }
        }

        public override bool SupportsInGameUnlock
        {
            get { return false; }
        }

        public override bool SupportsUnlock
        {
            // Unlock is offered only when a non-empty purchase URL was given to Init.
            get { return purchaseURL.Length > 0; }
        }

        public override bool SupportsFriends
        {
            get { return false; }
        }

        private NeutralPlatformInterface(bool isTrial, string purchaseURL)
        {
            this.isTrial = isTrial;
            this.purchaseURL = purchaseURL;
        }

        /// <summary>
        /// Reuses the gamer already at this index when its tag matches, so SignIn can spot a repeat
        /// sign-in by reference; otherwise it builds a new gamer.
        /// </summary>
        NeutralSignedInGamer CheckGamer(PlayerIndex who, string gamertag)
        {
            var gamer = GetGamer(who) as NeutralSignedInGamer;

            if (gamer != null && gamer.Gamertag == gamertag)
                return gamer;

            return new NeutralSignedInGamer(who, gamertag);
        }

        public void SignIn(PlayerIndex who, string username)
        {
            var result = CheckGamer(who, username);

            // The same object means this name is already signed in at this index, so nothing
            // changes and no event fires.
            if (gamers[(int)who] == result)
                return;

            // Any previous gamer at this index is signed out first, so SignedOut fires before
            // SignedIn and signedGamers keeps no stale entry.
            SignOut(who);

            gamers[(int)result.PlayerIndex] = result;

            signedGamers.Add(result);

            if (SignedIn != null)
                SignedIn(result.PlayerIndex, result);
        }

        public void SignOut(PlayerIndex who)
        {
            var gamer = gamers[(int)who] as NeutralSignedInGamer;

            if (gamer != null)
            {
                signedGamers.Remove(gamer);

                gamers[(int)who] = null;

                if (SignedOut != null)
                    SignedOut(who, gamer);
            }
        }

        public override bool IsTrial
        {
            get { return isTrial; }
        }

        public override void TryBuy(PlayerIndex who, Layout layout)
        {
            TryBuy(who);
        }

        /// <summary>
        /// Any exception from Process.Start, such as one for an empty URL, is caught and reported
        /// as false.
        /// </summary>
        public override bool TryBuy(PlayerIndex who)
        {
            try
            {
                Process.Start(purchaseURL);

                return true;
            }
            catch
            {
            }

            return false;
        }
    }
}
