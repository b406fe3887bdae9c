/*
 * Keeps the arcade shop's money and seven upgrade levels in one lazily created instance, and
 * stores them as XML in isolated storage through StorageManager. The first read of Instance runs
 * Load. After that, Upgrade asks UpgradePrice for the cost, takes the money, raises the level,
 * unlocks awards and posts a Save. The factor properties pass each level to GameGlobals to get the
 * gameplay values the player uses. loadData and saveData use the same attribute names, so a saved
 * file reads back into the same slots. Apart from loading, money changes only through IncMoney and
 * Upgrade.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Quasar;
using Quasar.Global;
using Quasar.GameUtils.Awards;
using Quasar.GameUtils.Logic;
using Quasar.GameUtils.Storage;

namespace ZombieFootball.Logic.Mode.Arcade
{
	/// <summary>
	/// Lazily loaded singleton that holds money and the per-category upgrade levels, persisted to
	/// isolated storage.
	/// </summary>
	internal class ShopManager
	{
		/// <summary>
		/// Values index the levels array; Count is the array length and must stay last.
		/// </summary>
		public enum ShopCategory
		{
			Protection = 0,
			ThrowCombo = 1,
			Dash = 2,
			Health = 3,
			Charge = 4,
			PrimarySkill = 5,
			SecondarySkill = 6,
			Count = 7
		}

		/// <summary>
		/// Levels run 0..MAX_LEVEL.
		/// </summary>
		public const int MAX_LEVEL = 5;

		/// <summary>
		/// File name inside the isolated storage container, shared by loadData and saveData.
		/// </summary>
		private const string DATA_FILE = "shop_data.xml";

		private static ShopManager instance;

		/// <summary>
		/// Starts at zero. loadData replaces it with the stored value, IncMoney adds to it and
		/// Upgrade subtracts the price.
		/// </summary>
		private int money;

		/// <summary>
		/// One slot per ShopCategory below Count, indexed by the enum value. The constructor
		/// allocates it, so every level starts at 0 until loadData overwrites it.
		/// </summary>
		private int[] levels;

		public static ShopManager Instance
		{
			get
			{
				if (instance == null)
				{
					// Load runs synchronously through Exec, so the first caller already sees the
					// saved values.
					instance = new ShopManager();
					instance.Load();
				}
				return instance;
			}
		}

		public int Money
		{
			get
			{
				return money;
			}
		}

		public int ProtectionLevel
		{
			get
			{
				return levels[(int)ShopCategory.Protection];
			}
		}

		/// <summary>
		/// Each factor property passes the current level to GameGlobals on every read. A purchase
		/// therefore shows up on the next read, with nothing cached here.
		/// </summary>
		public float ProtectionFactor
		{
			get
			{
				return GameGlobals.ProtectionFactor(ProtectionLevel);
			}
		}

		public int ThrowComboLevel
		{
			get
			{
				return levels[(int)ShopCategory.ThrowCombo];
			}
		}

		public int MaxThrowCombo
		{
			get
			{
				return GameGlobals.MaxThrowCombo(ThrowComboLevel);
			}
		}

		public int DashLevel
		{
			get
			{
				return levels[(int)ShopCategory.Dash];
			}
		}

		public float DashSpeedFactor
		{
			get
			{
				return GameGlobals.DashSpeedFactor(DashLevel);
			}
		}

		public float DashProtectionFactor
		{
			get
			{
				return GameGlobals.DashProtectionFactor(DashLevel);
			}
		}

		public float DashTiredDurationFactor
		{
			get
			{
				return GameGlobals.DashTiredDurationFactor(DashLevel);
			}
		}

		public float DashDurationFactor
		{
			get
			{
				return GameGlobals.DashDurationFactor(DashLevel);
			}
		}

		public int HealthLevel
		{
			get
			{
				return levels[(int)ShopCategory.Health];
			}
		}

		public float MaxHealthFactor
		{
			get
			{
				return GameGlobals.MaxHealthFactor(HealthLevel);
			}
		}

		public int ChargeLevel
		{
			get
			{
				return levels[(int)ShopCategory.Charge];
			}
		}

		public float ChargedAttackProtectionFactor
		{
			get
			{
				return GameGlobals.ChargedAttackProtectionFactor(ChargeLevel);
			}
		}

		public int MaxCharge
		{
			get
			{
				return GameGlobals.MaxCharge(ChargeLevel);
			}
		}

		public int PrimarySkillLevel
		{
			get
			{
				return levels[(int)ShopCategory.PrimarySkill];
			}
		}

		public int SecondarySkillLevel
		{
			get
			{
				return levels[(int)ShopCategory.SecondarySkill];
			}
		}

		/// <summary>
		/// Indexes the array directly, so ShopCategory.Count or any cast value outside 0..6 throws
		/// IndexOutOfRangeException.
		/// </summary>
		public int CategoryLevel(ShopCategory category)
		{
			return levels[(int)category];
		}

		public bool Upgrade(ShopCategory category, PlayerIndex playerIndex)
		{
			int price = UpgradePrice(category);
			// -1 marks a maxed or unknown category; it must be checked before the money
			// comparison, since money >= -1 would otherwise pass.
			if (price == -1)
			{
				return false;
			}
			if (money >= price)
			{
				// Unlocked on every successful purchase, not only the first one.
				AwardManager.Instance.UnlockAward(playerIndex, "first_timer");
				money -= price;
				levels[(int)category]++;
				// UpgradePrice refuses any level at MAX_LEVEL, so a category reaches exactly 5
				// only once. That makes specialized fire on the purchase that completes a
				// category.
				if (levels[(int)category] == MAX_LEVEL)
				{
					AwardManager.Instance.UnlockAward(playerIndex, "specialized");
				}
				bool allMaxed = true;
				// Checks all seven categories. From all zeros, shop_addict needs 7 × 5 = 35
				// purchases.
				for (int i = 0; i < (int)ShopCategory.Count; i++)
				{
					if (levels[i] != MAX_LEVEL)
					{
						allMaxed = false;
					}
				}
				if (allMaxed)
				{
					AwardManager.Instance.UnlockAward(playerIndex, "shop_addict");
				}
				// Saves after every purchase so spent money is not lost on exit.
				Save();
				return true;
			}
			return false;
		}

		public int UpgradePrice(ShopCategory category)
		{
			// Example: Dash at level 2 returns ShopUpgradeDashLevelPrice(2), the cost of moving to
			// level 3. At level 5 the method returns -1 before reaching the switch.
			int level = levels[(int)category];
			if (level >= MAX_LEVEL)
			{
				return -1;
			}
			switch (category)
			{
				case ShopCategory.Charge:
					return GameGlobals.ShopUpgradeChargeLevelPrice(level);
				case ShopCategory.Dash:
					return GameGlobals.ShopUpgradeDashLevelPrice(level);
				case ShopCategory.Health:
					return GameGlobals.ShopUpgradeHealthLevelPrice(level);
				case ShopCategory.PrimarySkill:
					return GameGlobals.ShopUpgradePrimarySkillLevelPrice(level);
				case ShopCategory.Protection:
					return GameGlobals.ShopUpgradeProtectionLevelPrice(level);
				case ShopCategory.SecondarySkill:
					return GameGlobals.ShopUpgradeSecondarySkillLevelPrice(level);
				case ShopCategory.ThrowCombo:
					return GameGlobals.ShopUpgradeThrowComboLevelPrice(level);
				default:
					return -1;
			}
		}

		/// <summary>
		/// The amount is added as given, so a negative amount lowers money and the result is not
		/// clamped.
		/// </summary>
		public void IncMoney(int amount)
		{
			money += amount;
		}

		private ShopManager()
		{
			// The array length follows Count. loadData and saveData still name each category one
			// by one, so a new category also needs an attribute added in both.
			levels = new int[(int)ShopCategory.Count];
		}

		public void Save()
		{
			// Save is posted asynchronously; saveData reads the fields when it runs, not when Save
			// is called.
			StorageManager.Instance.Post(new StorageManager.GlobalIOOperation(saveData), null, StorageManager.IOType.Save, StorageManager.IOPriority.Normal);
		}

		private void Load()
		{
			StorageManager.Instance.Exec(new StorageManager.GlobalIOOperation(loadData), null, StorageManager.IOType.Load);
		}

		private void loadData(IsolatedStorageFile container, object data)
		{
			// A missing container or file leaves the defaults of zero money and level 0.
			if (container == null)
			{
				return;
			}
			if (!container.FileExists(DATA_FILE))
			{
				return;
			}
			// Exceptions while reading are swallowed, which can leave fields partly loaded.
			try
			{
				using (Stream stream = container.OpenFile(DATA_FILE, FileMode.Open))
				{
					XDocument document = XDocument.Load(stream);
					// Attributes are read by name from the root element, which saveData names
					// Shop. Values are stored as read, so a level above MAX_LEVEL counts as maxed
					// in UpgradePrice.
					money = XDocHelper.ParseIntAttribute(document.Root, "money");
					levels[(int)ShopCategory.Protection] = XDocHelper.ParseIntAttribute(document.Root, "protectionLevel");
					levels[(int)ShopCategory.ThrowCombo] = XDocHelper.ParseIntAttribute(document.Root, "throwComboLevel");
					levels[(int)ShopCategory.Dash] = XDocHelper.ParseIntAttribute(document.Root, "dashLevel");
					levels[(int)ShopCategory.Health] = XDocHelper.ParseIntAttribute(document.Root, "healthLevel");
					levels[(int)ShopCategory.PrimarySkill] = XDocHelper.ParseIntAttribute(document.Root, "primarySkillLevel");
					levels[(int)ShopCategory.SecondarySkill] = XDocHelper.ParseIntAttribute(document.Root, "secondarySkillLevel");
					levels[(int)ShopCategory.Charge] = XDocHelper.ParseIntAttribute(document.Root, "chargeLevel");
				}
			}
			catch (Exception)
			{
			}
		}

		private void saveData(IsolatedStorageFile container, object data)
		{
			if (container == null)
			{
				return;
			}
			try
			{
				XDocument document = new XDocument();
				XElement shop = new XElement("Shop");
				// These attribute names must match the ones loadData reads, or the values will not
				// come back on the next load.
				XDocHelper.SetIntAttribute(shop, "money", money);
				XDocHelper.SetIntAttribute(shop, "protectionLevel", ProtectionLevel);
				XDocHelper.SetIntAttribute(shop, "throwComboLevel", ThrowComboLevel);
				XDocHelper.SetIntAttribute(shop, "dashLevel", DashLevel);
				XDocHelper.SetIntAttribute(shop, "healthLevel", HealthLevel);
				XDocHelper.SetIntAttribute(shop, "primarySkillLevel", PrimarySkillLevel);
				XDocHelper.SetIntAttribute(shop, "secondarySkillLevel", SecondarySkillLevel);
				XDocHelper.SetIntAttribute(shop, "chargeLevel", ChargeLevel);
				document.Add(shop);
				// FileMode.Create overwrites the previous file.
				using (Stream stream = container.OpenFile(DATA_FILE, FileMode.Create))
				{
					document.Save(stream);
				}
			}
			catch
			{
			}
		}
	}
}
