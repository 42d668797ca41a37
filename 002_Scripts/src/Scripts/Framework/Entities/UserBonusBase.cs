/*
 * Abstract data holder for one bonus record: its id and bonus id, the date, a numeric status, and
 * the units and currency amounts it carries.
 */
using System;

namespace JalraNix.Entities
{
    public abstract class UserBonusBase
    {
        public UserBonusBase()
        {
            Id = 0;
            BonusDate = default(DateTime);
            BonusId = 0;
            Status = 0;
            BonusUnits = 0;
            BonusCurrency = 0;
        }

        /// <summary>
        /// Status is the last parameter but is assigned before the unit and currency amounts, so
        /// positional callers must follow the parameter order, not the property order.
        /// </summary>
        public UserBonusBase(int id, DateTime bonusDate, int bonusId, int bonusUnits, int bonusCurrency, int status)
        {
            Id = id;
            BonusDate = bonusDate;
            BonusId = bonusId;
            Status = status;
            BonusUnits = bonusUnits;
            BonusCurrency = bonusCurrency;
        }

        public int Id { get; set; }
        public DateTime BonusDate { get; set; }
        public int BonusId { get; set; }
        public int Status { get; set; }
        public int BonusUnits { get; set; }
        public int BonusCurrency { get; set; }
    }
}
