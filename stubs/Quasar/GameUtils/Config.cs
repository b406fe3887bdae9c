// Stand-in for Quasar.GameUtils: only the members Zombie Football calls (config.xml: sections of typed items).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Xml.Linq;
using Quasar.GameUtils.Storage;
using Quasar.Global;
using Quasar.Input;

namespace Quasar.GameUtils.Config
{
    /// <summary>
    /// A config file in the user's storage. Save gathers every section and writes
    /// &lt;root&gt;&lt;Section name&gt;&lt;Item name type value/&gt;...; Load reads what it can
    /// and then applies every section (a missing or unreadable file leaves the defaults).
    /// </summary>
    public class ConfigFile
    {
        private readonly string fileName;
        private readonly string rootElement;
        private readonly List<ConfigSection> sections = new List<ConfigSection>();
        private bool fileRead;

        public ConfigFile(string fileName, string rootElement)
        {
            this.fileName = fileName;
            this.rootElement = rootElement;
        }

        public void AddItem(ConfigSection section)
        {
            sections.Add(section);
        }

        public void Save()
        {
            XElement root = new XElement(rootElement);
            foreach (ConfigSection section in sections)
            {
                section.DoGather();
                XElement sectionElement = new XElement("Section", new XAttribute("name", section.Name));
                foreach (ConfigParameter item in section.Items)
                {
                    sectionElement.Add(new XElement("Item",
                        new XAttribute("name", item.Name),
                        new XAttribute("type", item.TypeName),
                        new XAttribute("value", item.ValueText)));
                }
                root.Add(sectionElement);
            }
            string text = new XDocument(root).ToString();
            StorageManager.Instance.Post(WriteFile, text, StorageManager.IOType.Save, StorageManager.IOPriority.Normal);
        }

        /// <summary>
        /// Sets every item to its default, reads the file, applies every section, and writes the
        /// file when it could not be read (so a first run creates it with the defaults).
        /// </summary>
        public void Load()
        {
            fileRead = false;
            foreach (ConfigSection section in sections)
                foreach (ConfigParameter item in section.Items)
                    item.Reset();
            StorageManager.Instance.Exec(ReadFile, null, StorageManager.IOType.Load);
            foreach (ConfigSection section in sections)
                section.Apply();
            if (!fileRead)
                Save();
        }

        private void WriteFile(IsolatedStorageFile container, object data)
        {
            using (Stream stream = container.OpenFile(fileName, FileMode.Create))
            using (StreamWriter writer = new StreamWriter(stream))
            {
                writer.Write((string)data);
            }
        }

        private void ReadFile(IsolatedStorageFile container, object data)
        {
            if (!container.FileExists(fileName))
                return;
            try
            {
                XDocument document;
                using (Stream stream = container.OpenFile(fileName, FileMode.Open))
                {
                    document = XDocument.Load(stream);
                }
                foreach (XElement sectionElement in document.Root.Elements("Section"))
                {
                    ConfigSection section = sections.Find(s => s.Name == (string)sectionElement.Attribute("name"));
                    if (section == null)
                        continue;
                    foreach (XElement itemElement in sectionElement.Elements("Item"))
                    {
                        ConfigParameter item = section.FindItem((string)itemElement.Attribute("name"));
                        if (item != null && item.TypeName == (string)itemElement.Attribute("type"))
                            item.TryParse((string)itemElement.Attribute("value"));
                    }
                }
                fileRead = true;
            }
            catch (Exception)
            {
                // An unreadable file leaves the defaults.
            }
        }
    }

    /// <summary>
    /// A named group of items. Gather copies live values into the items before a save; Apply
    /// copies the items back after a load.
    /// </summary>
    public abstract class ConfigSection
    {
        private readonly string name;
        private readonly List<ConfigParameter> items = new List<ConfigParameter>();

        protected ConfigSection(string name)
        {
            this.name = name;
        }

        public string Name
        {
            get { return name; }
        }

        internal IList<ConfigParameter> Items
        {
            get { return items; }
        }

        protected void AddItem(ConfigParameter item)
        {
            items.Add(item);
        }

        public ConfigParameter<T> GetItem<T>(string name)
        {
            return FindItem(name) as ConfigParameter<T>;
        }

        internal ConfigParameter FindItem(string name)
        {
            return items.Find(i => i.Name == name);
        }

        internal void DoGather()
        {
            Gather();
        }

        protected virtual void Gather()
        {
        }

        public virtual void Apply()
        {
        }
    }

    /// <summary>
    /// A named, typed config value.
    /// </summary>
    public abstract class ConfigParameter
    {
        private readonly string name;

        protected ConfigParameter(string name)
        {
            this.name = name;
        }

        public string Name
        {
            get { return name; }
        }

        internal abstract string TypeName { get; }

        internal abstract string ValueText { get; }

        internal abstract void TryParse(string text);

        internal abstract void Reset();

        public static ConfigParameter<string> CreateStringParameter(string name, string defaultValue)
        {
            return new ConfigParameter<string>(name, "string", defaultValue);
        }

        public static ConfigParameter<int> CreateIntParameter(string name, int defaultValue)
        {
            return new ConfigParameter<int>(name, "int", defaultValue);
        }

        public static ConfigParameter<float> CreateFloatParameter(string name, float defaultValue)
        {
            return new ConfigParameter<float>(name, "float", defaultValue);
        }

        public static ConfigParameter<bool> CreateBoolParameter(string name, bool defaultValue)
        {
            return new ConfigParameter<bool>(name, "bool", defaultValue);
        }
    }

    public class ConfigParameter<T> : ConfigParameter
    {
        private readonly string typeName;
        private readonly T defaultValue;

        internal ConfigParameter(string name, string typeName, T defaultValue)
            : base(name)
        {
            this.typeName = typeName;
            this.defaultValue = defaultValue;
            Value = defaultValue;
        }

        internal override void Reset()
        {
            Value = defaultValue;
        }

        public T Value { get; set; }

        internal override string TypeName
        {
            get { return typeName; }
        }

        internal override string ValueText
        {
            get { return Convert.ToString(Value, CultureInfo.InvariantCulture) ?? ""; }
        }

        internal override void TryParse(string text)
        {
            try
            {
                Value = (T)Convert.ChangeType(text ?? "", typeof(T), CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                // A value that does not parse keeps the default.
            }
        }
    }

    /// <summary>
    /// Sound and music volumes and vibration. The properties are the live values
    /// (Audio.SoundVolume, Audio.MusicVolume, Gamepad.VibrationEnabled); Gather stores them and
    /// Apply sets them from the stored items.
    /// </summary>
    public class GeneralConfigSection : ConfigSection
    {
        private const string SOUND_VOLUME = "SoundVolume";
        private const string MUSIC_VOLUME = "MusicVolume";
        private const string VIBRATION = "Vibration";

        public GeneralConfigSection(float soundVolume, float musicVolume)
            : base("General")
        {
            AddItem(ConfigParameter.CreateFloatParameter(SOUND_VOLUME, soundVolume));
            AddItem(ConfigParameter.CreateFloatParameter(MUSIC_VOLUME, musicVolume));
            AddItem(ConfigParameter.CreateBoolParameter(VIBRATION, false));
        }

        public float SoundVolume
        {
            get { return global::Quasar.Global.Audio.SoundVolume; }
            set
            {
                global::Quasar.Global.Audio.SoundVolume = value;
                GetItem<float>(SOUND_VOLUME).Value = value;
            }
        }

        public float MusicVolume
        {
            get { return global::Quasar.Global.Audio.MusicVolume; }
            set
            {
                global::Quasar.Global.Audio.MusicVolume = value;
                GetItem<float>(MUSIC_VOLUME).Value = value;
            }
        }

        public bool VibrationEnabled
        {
            get { return Gamepad.VibrationEnabled; }
            set
            {
                Gamepad.VibrationEnabled = value;
                GetItem<bool>(VIBRATION).Value = value;
            }
        }

        protected override void Gather()
        {
            GetItem<float>(SOUND_VOLUME).Value = global::Quasar.Global.Audio.SoundVolume;
            GetItem<float>(MUSIC_VOLUME).Value = global::Quasar.Global.Audio.MusicVolume;
            GetItem<bool>(VIBRATION).Value = Gamepad.VibrationEnabled;
        }

        public override void Apply()
        {
            global::Quasar.Global.Audio.SoundVolume = GetItem<float>(SOUND_VOLUME).Value;
            global::Quasar.Global.Audio.MusicVolume = GetItem<float>(MUSIC_VOLUME).Value;
            Gamepad.VibrationEnabled = GetItem<bool>(VIBRATION).Value;
        }
    }

    /// <summary>
    /// Screen size and the fullscreen, vsync and antialiasing flags. Changes made in the settings
    /// are stored (and saved) only: Apply, at load, pushes them to the window.
    /// </summary>
    public class GraphicsConfigSection : ConfigSection
    {
        private const string SCREEN_WIDTH = "ScreenWidth";
        private const string SCREEN_HEIGHT = "ScreenHeight";
        private const string FULLSCREEN = "Fullscreen";
        private const string VSYNC = "VSync";
        private const string ANTIALIASING = "Antialiasing";

        public GraphicsConfigSection(int width, int height, bool fullscreen, bool vsync, bool antialiasing)
            : base("Graphics")
        {
            AddItem(ConfigParameter.CreateIntParameter(SCREEN_WIDTH, width));
            AddItem(ConfigParameter.CreateIntParameter(SCREEN_HEIGHT, height));
            AddItem(ConfigParameter.CreateBoolParameter(FULLSCREEN, fullscreen));
            AddItem(ConfigParameter.CreateBoolParameter(VSYNC, vsync));
            AddItem(ConfigParameter.CreateBoolParameter(ANTIALIASING, antialiasing));
        }

        public int ScreenWidth
        {
            get { return GetItem<int>(SCREEN_WIDTH).Value; }
            set { GetItem<int>(SCREEN_WIDTH).Value = value; }
        }

        public int ScreenHeight
        {
            get { return GetItem<int>(SCREEN_HEIGHT).Value; }
            set { GetItem<int>(SCREEN_HEIGHT).Value = value; }
        }

        public bool Fullscreen
        {
            get { return GetItem<bool>(FULLSCREEN).Value; }
            set { GetItem<bool>(FULLSCREEN).Value = value; }
        }

        public bool VSync
        {
            get { return GetItem<bool>(VSYNC).Value; }
            set { GetItem<bool>(VSYNC).Value = value; }
        }

        public bool Antialiasing
        {
            get { return GetItem<bool>(ANTIALIASING).Value; }
            set { GetItem<bool>(ANTIALIASING).Value = value; }
        }

        public override void Apply()
        {
            if (Engine.Graphics == null)
                return;
            Engine.Graphics.PreferredBackBufferWidth = ScreenWidth;
            Engine.Graphics.PreferredBackBufferHeight = ScreenHeight;
            Engine.Graphics.IsFullScreen = Fullscreen;
            Engine.Graphics.SynchronizeWithVerticalRetrace = VSync;
            Engine.Graphics.PreferMultiSampling = Antialiasing;
            Engine.Graphics.ApplyChanges();
        }
    }
}
