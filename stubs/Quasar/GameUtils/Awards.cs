// Stand-in for Quasar.GameUtils: only the members Zombie Football calls (awards: definitions, progress, unlock, save).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Quasar.ContentPipeline;
using Quasar.GameUtils.Storage;
using Quasar.Global;
using Quasar.Language;

namespace Quasar.GameUtils.Awards
{
    /// <summary>
    /// One award: its definition (Content/Awards.xml) and its state. An award with a goal unlocks
    /// when its progress reaches the goal.
    /// </summary>
    public class Award
    {
        public Award(string id, string titleKey, string descriptionKey, uint goal)
        {
            Id = id;
            TitleKey = titleKey;
            DescriptionKey = descriptionKey;
            Goal = goal;
        }

        public string Id { get; private set; }

        public string TitleKey { get; private set; }

        public string DescriptionKey { get; private set; }

        /// <summary>
        /// 0 for an award unlocked at once.
        /// </summary>
        public uint Goal { get; private set; }

        public uint Progress { get; internal set; }

        public bool Unlocked { get; internal set; }

        public string Title
        {
            get { return LanguageManager.Texts[TitleKey]; }
        }

        public string Description
        {
            get { return LanguageManager.Texts[DescriptionKey]; }
        }
    }

    /// <summary>
    /// The awards of the game and their state, saved to "awards.xml" in the user's storage. The
    /// state is shared by all pads. Ids that are not defined are ignored.
    /// </summary>
    public class AwardManager
    {
        private const string DEFINITIONS = "Awards";
        private const string DATA_FILE = "awards.xml";

        private static AwardManager instance;

        private readonly List<Award> awards = new List<Award>();
        private bool needsSave;

        /// <summary>
        /// Raised when an award unlocks (AwardsSection shows it).
        /// </summary>
        public static event Action<Award> AwardUnlocked;

        private AwardManager()
        {
            XDocument document = XDocument.Parse(Engine.ContentManager.Load<XmlSource>(DEFINITIONS).XmlCode);
            foreach (XElement element in document.Root.Elements("Award"))
            {
                awards.Add(new Award(
                    (string)element.Attribute("id"),
                    (string)element.Attribute("title"),
                    (string)element.Attribute("description"),
                    (uint?)element.Attribute("goal") ?? 0u));
            }
        }

        /// <summary>
        /// Created by PlatformInterface.InitAwardManager, or on first use.
        /// </summary>
        public static AwardManager Instance
        {
            get
            {
                if (instance == null)
                    Create();
                return instance;
            }
        }

        /// <summary>
        /// A new manager with the definitions and the saved state.
        /// </summary>
        internal static void Create()
        {
            instance = new AwardManager();
            instance.Load();
        }

        public IList<Award> Awards
        {
            get { return awards; }
        }

        private Award Find(string id)
        {
            return awards.Find(a => a.Id == id);
        }

        public void UnlockAward(PlayerIndex playerIndex, string id)
        {
            Award award = Find(id);
            if (award == null || award.Unlocked)
                return;
            award.Unlocked = true;
            needsSave = true;
            if (AwardUnlocked != null)
                AwardUnlocked(award);
        }

        public void IncAwardProgress(PlayerIndex playerIndex, string id, uint amount)
        {
            Award award = Find(id);
            if (award == null || award.Unlocked)
                return;
            award.Progress += amount;
            if (award.Progress >= Math.Max(award.Goal, 1u))
                UnlockAward(playerIndex, id);
        }

        /// <summary>
        /// Saves after an unlock.
        /// </summary>
        public void Update()
        {
            if (!needsSave)
                return;
            needsSave = false;
            Save();
        }

        public void Save()
        {
            XElement root = new XElement("Awards");
            foreach (Award award in awards)
            {
                root.Add(new XElement("Award",
                    new XAttribute("id", award.Id),
                    new XAttribute("unlocked", award.Unlocked),
                    new XAttribute("progress", award.Progress)));
            }
            StorageManager.Instance.Post(WriteFile, new XDocument(root).ToString(), StorageManager.IOType.Save, StorageManager.IOPriority.Normal);
        }

        public void Load()
        {
            StorageManager.Instance.Exec(ReadFile, null, StorageManager.IOType.Load);
        }

        private static void WriteFile(IsolatedStorageFile container, object data)
        {
            using (Stream stream = container.OpenFile(DATA_FILE, FileMode.Create))
            using (StreamWriter writer = new StreamWriter(stream))
            {
                writer.Write((string)data);
            }
        }

        private void ReadFile(IsolatedStorageFile container, object data)
        {
            if (!container.FileExists(DATA_FILE))
                return;
            try
            {
                XDocument document;
                using (Stream stream = container.OpenFile(DATA_FILE, FileMode.Open))
                {
                    document = XDocument.Load(stream);
                }
                foreach (XElement element in document.Root.Elements("Award"))
                {
                    Award award = Find((string)element.Attribute("id"));
                    if (award == null)
                        continue;
                    award.Unlocked = (bool?)element.Attribute("unlocked") ?? false;
                    award.Progress = (uint?)element.Attribute("progress") ?? 0u;
                }
            }
            catch (Exception)
            {
                // An unreadable file leaves every award locked.
            }
        }
    }
}
