using System;

namespace JalraNix.Entities
{
    public abstract class GameBonusBase
    {
        #region Constructors
        public GameBonusBase()
        {
            // BonusId defaults to 1, not 0 like the other numeric fields.
            BonusId = 1;
            BonusUnits = 0;
            BonusCurrency = 0;
            Interval = 0;
            Name = string.Empty;
            // new DateTime() equals DateTime.MinValue, so a default bonus's special date is
            // earlier than any real date.
            SpecialDate = new DateTime();
        }

        /// <summary>
        /// Values are stored as given; there are no range or null checks.
        /// </summary>
        public GameBonusBase(int bonusId, int bonusUnits, int bonusCurrency, int interval, string name, DateTime specialDate)
        {
            BonusId = bonusId;
            BonusUnits = bonusUnits;
            BonusCurrency = bonusCurrency;
            Interval = interval;
            Name = name;
            SpecialDate = specialDate;
        }
        #endregion


        #region Properties
        public int BonusId { get; set; } // Must be incremental so that it can identify the sequence of bonuses triggered over a period of time
        public int BonusUnits { get; set; }
        public int BonusCurrency { get; set; }
        public int Interval { get; set; } // Interval is the bonus cooloff time where player cannot accumulate more bonus coins until this time has passed - day interval
        public string Name { get; set; }
        public DateTime SpecialDate { get; set; } // Used exclusively as a jumpstarter or freebie until a certain date is reached where this quest will expire
        #endregion
    }
}
