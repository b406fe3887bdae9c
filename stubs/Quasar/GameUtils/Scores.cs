// Stand-in for Quasar.GameUtils: only the members Zombie Football calls (high-score records, their order and periods).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Sections;
using Quasar.GameUtils.Storage;
using Quasar.GameUtils.Template.Controls;
using Quasar.GUI;

namespace Quasar.GameUtils.Scores
{
    public enum ScorePeriod
    {
        /// <summary>Entries made today.</summary>
        Daily,
        /// <summary>Every entry.</summary>
        All,
        /// <summary>Every entry (there is no server: the same as All).</summary>
        Global,
    }

    public interface ISimpleHighscore
    {
        long Score { get; }
    }

    /// <summary>
    /// One high-score record: ';'-separated fields (gamertag, date ticks, then those of derived
    /// classes) followed by a checksum field that detects edits.
    /// </summary>
    public class Highscore : IComparable<Highscore>, IEquatable<Highscore>
    {
        public const int ComponentNumber = 2;

        public Highscore()
        {
            Gamertag = "";
        }

        public Highscore(string gamertag, DateTime date, bool isLocal)
        {
            // ';' separates the fields of the record.
            Gamertag = (gamertag ?? "").Replace(';', ',');
            Date = date;
            IsLocal = isLocal;
        }

        public string Gamertag { get; set; }

        public DateTime Date { get; set; }

        public bool IsLocal { get; set; }

        /// <summary>
        /// False: higher scores first.
        /// </summary>
        public virtual bool ReverseOrder
        {
            get { return false; }
        }

        public virtual long CheckSum
        {
            get
            {
                unchecked
                {
                    long sum = Date.Ticks % 1000003;
                    foreach (char c in Gamertag)
                        sum = sum * 31 + c;
                    return sum;
                }
            }
        }

        protected virtual void DoEncode(StringBuilder sb)
        {
            sb.Append(Gamertag);
            sb.Append(';');
            sb.Append(Date.Ticks.ToString(CultureInfo.InvariantCulture));
        }

        protected virtual bool DoDecode(string[] fields)
        {
            long ticks;
            if (fields.Length < ComponentNumber || !long.TryParse(fields[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out ticks))
                return false;
            if (ticks < DateTime.MinValue.Ticks || ticks > DateTime.MaxValue.Ticks)
                return false;
            Gamertag = fields[0];
            Date = new DateTime(ticks);
            return true;
        }

        public string Encode()
        {
            StringBuilder sb = new StringBuilder();
            DoEncode(sb);
            sb.Append(';');
            sb.Append(CheckSum.ToString(CultureInfo.InvariantCulture));
            return sb.ToString();
        }

        /// <summary>
        /// False when the record is malformed or its checksum does not match.
        /// </summary>
        public bool Decode(string record)
        {
            if (string.IsNullOrEmpty(record))
                return false;
            string[] parts = record.Split(';');
            long checkSum;
            if (parts.Length < 2 || !long.TryParse(parts[parts.Length - 1], NumberStyles.Integer, CultureInfo.InvariantCulture, out checkSum))
                return false;
            string[] fields = new string[parts.Length - 1];
            Array.Copy(parts, fields, fields.Length);
            try
            {
                if (!DoDecode(fields))
                    return false;
            }
            catch (Exception)
            {
                return false;
            }
            return CheckSum == checkSum;
        }

        /// <summary>
        /// Ties (decided in derived classes) go to the older record.
        /// </summary>
        public virtual int CompareTo(Highscore other)
        {
            if (other == null)
                return -1;
            return Date.CompareTo(other.Date);
        }

        public virtual bool Equals(Highscore other)
        {
            return other != null && Gamertag == other.Gamertag && Date == other.Date;
        }
    }

    /// <summary>
    /// Keeps the records, best first.
    /// </summary>
    public class ScoreOrganizer<T>
        where T : Highscore, IComparable<T>, IEquatable<T>, new()
    {
        private readonly List<T> scores = new List<T>();

        public virtual void AddScore(T score)
        {
            scores.Add(score);
            // The record type's own order (IComparable<T>), not Highscore's date order.
            scores.Sort((a, b) => ((IComparable<T>)a).CompareTo(b));
        }

        /// <summary>
        /// The records of the period, best first.
        /// </summary>
        public List<T> GetScores(ScorePeriod period)
        {
            if (period == ScorePeriod.Daily)
                return scores.Where(s => s.Date.Date == DateTime.Now.Date).ToList();
            return new List<T>(scores);
        }
    }

    public class SimpleScoreOrganizer<T> : ScoreOrganizer<T>
        where T : Highscore, ISimpleHighscore, IComparable<T>, IEquatable<T>, new()
    {
        /// <summary>
        /// Tells friends about the scores; nothing to do without messaging.
        /// </summary>
        public virtual void NotifyScores(PlayerIndex who)
        {
        }

        /// <summary>
        /// 0-based place of a score: the number of records of the period that beat it.
        /// </summary>
        public int PositionForScore(long score, ScorePeriod period)
        {
            return GetScores(period).Count(s => s.ReverseOrder ? s.Score < score : s.Score > score);
        }

        /// <summary>
        /// The best record of the player signed in on that pad, with its 0-based place; null if
        /// there is none.
        /// </summary>
        public T BestEntry(PlayerIndex who, ScorePeriod period, bool localOnly, out uint position)
        {
            string name = Quasar.GameUtils.Player.Player.GetPlayerName(who);
            List<T> list = GetScores(period);
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].Gamertag == name && (!localOnly || list[i].IsLocal))
                {
                    position = (uint)i;
                    return list[i];
                }
            }
            position = 0;
            return null;
        }
    }

    /// <summary>
    /// What the library's HighScoresSection needs of the game's score manager, whose record type
    /// it cannot name.
    /// </summary>
    public interface IScoreManager
    {
        bool SupportsPeriods { get; }

        IList<Highscore> GetHighscores(ScorePeriod period);

        /// <summary>
        /// A ProHighscores control over this manager, added to the layout.
        /// </summary>
        Control CreateHighscoresControl(Layout layout);
    }

    /// <summary>
    /// The scores of a game. Update loads the local scores once and saves them after a change,
    /// when storeLocalData is set; storeGlobalData has nothing to store without a server.
    /// </summary>
    public abstract class ScoreManager<T> : IScoreManager
        where T : Highscore, IComparable<T>, IEquatable<T>, new()
    {
        private const string LOCAL_FILE = "highscores.xml";

        private static ScoreManager<T> instance;

        private readonly ScoreOrganizer<T> scoreOrganizer;
        private bool loaded;
        private bool dirty;

        protected bool storeGlobalData = true;
        protected bool storeLocalData = true;

        protected ScoreManager(ScoreOrganizer<T> scoreOrganizer)
        {
            this.scoreOrganizer = scoreOrganizer;
            instance = this;
            HighScoresSection.ScoreManager = this;
        }

        public static ScoreManager<T> Instance
        {
            get { return instance; }
        }

        public ScoreOrganizer<T> ScoreOrganizer
        {
            get { return scoreOrganizer; }
        }

        public virtual bool SupportsPeriods
        {
            get { return true; }
        }

        public void SetNewScore(T score)
        {
            scoreOrganizer.AddScore(score);
            dirty = true;
        }

        public List<T> AggregateHighscores(ScorePeriod period)
        {
            return scoreOrganizer.GetScores(period);
        }

        public void Update()
        {
            if (!loaded)
            {
                loaded = true;
                if (storeLocalData)
                    StorageManager.Instance.Exec(LoadLocal, null, StorageManager.IOType.Load);
            }
            if (dirty)
            {
                dirty = false;
                if (storeLocalData)
                    StorageManager.Instance.Post(SaveLocal, null, StorageManager.IOType.Save, StorageManager.IOPriority.Normal);
            }
        }

        private void LoadLocal(IsolatedStorageFile container, object data)
        {
            if (!container.FileExists(LOCAL_FILE))
                return;
            try
            {
                XDocument document;
                using (Stream stream = container.OpenFile(LOCAL_FILE, FileMode.Open))
                {
                    document = XDocument.Load(stream);
                }
                foreach (XElement element in document.Root.Elements("Score"))
                {
                    T score = new T();
                    if (score.Decode(element.Value))
                    {
                        score.IsLocal = true;
                        scoreOrganizer.AddScore(score);
                    }
                }
            }
            catch (Exception)
            {
                // An unreadable file gives no scores.
            }
        }

        private void SaveLocal(IsolatedStorageFile container, object data)
        {
            XElement root = new XElement("Highscores");
            foreach (T score in scoreOrganizer.GetScores(ScorePeriod.All))
                if (score.IsLocal)
                    root.Add(new XElement("Score", score.Encode()));
            using (Stream stream = container.OpenFile(LOCAL_FILE, FileMode.Create))
            {
                new XDocument(root).Save(stream);
            }
        }

        IList<Highscore> IScoreManager.GetHighscores(ScorePeriod period)
        {
            return AggregateHighscores(period).Cast<Highscore>().ToList();
        }

        Control IScoreManager.CreateHighscoresControl(Layout layout)
        {
            return new ProHighscores<T>(layout, this);
        }
    }

    /// <summary>
    /// The running score of a round.
    /// </summary>
    public class SingleScoreManager
    {
        public long Score { get; private set; }

        public void AddScore(int amount)
        {
            Score += amount;
        }
    }
}
