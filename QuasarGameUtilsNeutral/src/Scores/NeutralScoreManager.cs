/*
 * Score records for the neutral platform that add a 64-bit Score to the base highscore, plus a
 * generic manager base limited to such records. Encoding appends the score after the base fields,
 * and decoding reads it from index ComponentNumber before the base decodes the rest. Ordering and
 * equality test Score first and fall back to the base comparison.
 */
using System;
using System.Linq;
using System.Text;
using Quasar.GUI;
using Quasar.Global;
using Quasar.GameUtils.Scores;

namespace Quasar.GameUtils.Neutral.Scores
{
    public abstract class NeutralScoreManager<T> :
        ScoreManager<T>
        where T : NeutralHighscore, IEquatable<T>, IComparable<T>, new()
    {
        protected NeutralScoreManager(ScoreOrganizer<T> scoreOrganizer)
            : base(scoreOrganizer)
        {
        }
    }

    public class NeutralHighscore :
        Highscore, IComparable<NeutralHighscore>, IEquatable<NeutralHighscore>, ISimpleHighscore
    {
        public new const int ComponentNumber = 2;

        public long Score;

        protected NeutralHighscore(string gamertag, long score, DateTime when, bool isLocal)
            : base(gamertag, when, isLocal)
        {
            this.Score = score;
        }

        public NeutralHighscore()
        {
        }

        protected override void DoEncode(StringBuilder sb)
        {
            base.DoEncode(sb);
            sb.Append(';');
            sb.AppendNumber(Score);
        }

        protected override bool DoDecode(string[] data)
        {
            // Rejects records without a score field before indexing data[ComponentNumber], so a
            // short record fails to decode instead of throwing.
            if (data.Length <= ComponentNumber)
                return false;

            this.Score = GameMath.ParseLong(data[ComponentNumber]);

            return base.DoDecode(data);
        }

        public override long CheckSum
        {
            get
            {
                // Folds the score into the base checksum with a multiplier; for example, a Score
                // of 10 adds 3140.
                return base.CheckSum + Score * 314;
            }
        }

        public virtual int CompareTo(NeutralHighscore other)
        {
            // A null other sorts after this record.
            if (other == null)
                return -1;

            // By default higher scores come first: a larger other.Score returns 1, which places
            // this record after it, and ReverseOrder flips this so lower scores lead.
            if (other.Score > Score)
                return ReverseOrder ? -1 : 1;

            if (other.Score < Score)
                return ReverseOrder ? 1 : -1;

            return base.CompareTo(other);
        }

        public virtual bool Equals(NeutralHighscore other)
        {
            return
                other != null &&
                Score == other.Score &&
                base.Equals(other);
        }

        #region ISimpleHighscore Members

        /// <summary>
        /// This explicit implementation exposes the public Score field through the interface
        /// property, which a field cannot implement directly.
        /// </summary>
        long ISimpleHighscore.Score
        {
            get { return Score; }
        }

        #endregion
    }
}
