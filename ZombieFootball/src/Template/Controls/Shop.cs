/*
 * Presents shop upgrades as a two-column grid driven by menu input rather than clicks. Items are
 * added in row-major order. Each Update moves the selection with the directional repeat inputs and
 * raises OnChange if it moved. On interact it tries to buy the selected upgrade through
 * ShopManager, and on cancel it asks OnCancel whether to close before raising OnCancelled.
 * ShopItem holds only display data and a category, and reads level and price from ShopManager on
 * every access.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Quasar;
using Quasar.GUI;
using Quasar.GUI.Controls;
using Quasar.GUI.Elements;
using Microsoft.Xna.Framework;
using Quasar.Input;
using Quasar.Language;
using ZombieFootball.Logic;
using ZombieFootball.Logic.Mode.Arcade;

namespace ZombieFootball.Template.Controls
{
	/// <summary>
	/// A control that lists shop upgrades in a grid and lets the player buy them.
	/// </summary>
	class Shop : InteractiveControl
	{
        /// <summary>
		/// The type of control this is
		/// </summary>
		public const string Type = "Shop";

        /// <summary>
        /// The type of control this is
        /// </summary>
        public override string ControlType { get { return Type; } }

        public override bool CheckClick(Quasar.GUI.Controls.ClickType type, Vector2 position)
        {
            // Clicks are never handled here; all input arrives through InputManager in Update.
            return false;
        }

        public const int NUM_COLUMNS = 2;

        public event ShopBoolEvent OnCancel;
        public event ShopEvent OnChange;
        public event ShopEvent OnCancelled;
        public event ShopEvent OnPurchased;

        public delegate void ShopEvent();
        public delegate bool ShopBoolEvent();

        public class ShopItem
        {
            private Texture2D icon;
            private Texture2D bigIcon;
            private string title;
            private string description;
            private ShopManager.ShopCategory category;

            public Texture2D Icon { get { return icon; } }
            public Texture2D BigIcon { get { return bigIcon; } }
            public string Title { get { return title; } }
            public string Description { get { return description; } }
            public ShopManager.ShopCategory Category { get { return category; } }

            /// <summary>
            /// These values are read live from ShopManager, so they stay current after a purchase
            /// without rebuilding the items.
            /// </summary>
            public int Level { get { return ShopManager.Instance.CategoryLevel(category); } }
            /// <summary>
            /// An UpgradePrice of -1 means no further upgrade is offered.
            /// </summary>
            public bool CanImprove { get { return ShopManager.Instance.UpgradePrice(category) != -1; } }
            public int UpgradePrice { get { return ShopManager.Instance.UpgradePrice(category); } }

            public ShopItem(Texture2D icon, Texture2D bigIcon, string title, string description, ZombieFootball.Logic.Mode.Arcade.ShopManager.ShopCategory category)
            {
                this.icon = icon;
                this.bigIcon = bigIcon;
                this.title = title;
                this.description = description;
                this.category = category;
            }
        }

        private List<ShopItem> items = new List<ShopItem>();
        public List<ShopItem> Items { get { return items; } }

        private int currentIndex;
        public int CurrentIndex { get { return currentIndex; } }

        public ShopItem CurrentItem
        {
            // Needs a non-empty list; with no items this indexer throws.
            get { return items[currentIndex]; }
        }

		/// <summary>
		/// Creates a new Shop.
		/// </summary>
		/// <param name="layout">The layout for this control.</param>
		public Shop (Layout layout)
			: base(layout)
		{
		}
        
		public void AddItem(Texture2D icon, Texture2D bigIcon, string title, string description, ShopManager.ShopCategory category)
		{
			items.Add(new ShopItem(icon, bigIcon, title, description, category));
		}

        public override void Update()
        {
            int previousIndex = currentIndex;

            // The four checks are independent, so if several directions fire in the same frame
            // they all apply in turn.
            if (InputManager.MenuLeftRepeat())
            {
                // Left and right step through the flat list. From index 2 (left column, second
                // row), left goes to 1, the right column of the row above.
                if (currentIndex > 0)
                    currentIndex -= 1;
            }
            if (InputManager.MenuRightRepeat())
            {
                if (currentIndex < items.Count - 1)
                    currentIndex += 1;
            }
            if (InputManager.MenuUpRepeat())
            {
                if (currentIndex >= NUM_COLUMNS)
                    currentIndex -= NUM_COLUMNS;
            }
            if (InputManager.MenuDownRepeat())
            {
                // Down needs a full row below: with 5 items, index 2 moves to 4, but index 3 stays
                // because 3 is not less than 3.
                if (currentIndex < items.Count - NUM_COLUMNS)
                    currentIndex += NUM_COLUMNS;
            }

            // Fires at most once per update, however many moves happened.
            if (previousIndex != currentIndex && OnChange != null)
                OnChange();

            PlayerIndex whoPressed = 0;
            // MenuInteract fills whoPressed, which is then passed on to Upgrade.
            if (InputManager.MenuInteract(ref whoPressed))
            {
                if (CurrentItem.Level != ShopManager.MAX_LEVEL)
                {
                    if (ShopManager.Instance.Upgrade(CurrentItem.Category, whoPressed))
                    {
                        if (OnPurchased != null)
                            OnPurchased();
                    }
                    else
                    {
                        // Shown whenever Upgrade returns false.
                        Layout.ShowMessage("DOH".Translate(), "NOT_ENOUGH_MONEY".Translate());
                    }
                }
            }
            if (InputManager.MenuCancel())
            {
                // OnCancel works as a veto. With several handlers only the last one's return value
                // counts, and with none attached the cancel is ignored.
                if (OnCancel != null && OnCancel())
                {
                    if (OnCancelled != null)
                        OnCancelled();
                }
            }
		}

        public override void Dispose()
        {
            // Clearing the events drops this control's references to its subscribers.
            this.OnCancel = null;
            this.OnCancelled = null;
            this.OnChange = null;
            this.OnPurchased = null;
            base.Dispose();
        }
    }
}
