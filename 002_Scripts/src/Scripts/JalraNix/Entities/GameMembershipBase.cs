/*
 * Abstract membership tier holding ids, a points threshold, three float factors and display text.
 * All properties can be set freely, and nothing limits the range of the factors.
 */
namespace JalraNix.Entities
{
    public abstract class GameMembershipBase
    {
        #region Constructors
        public GameMembershipBase()
        {
            MembershipId = 0;
            Category = 0;
            RequiredPoints = 0;
            // The int literal 0 converts implicitly to float, so every factor starts at 0f in a
            // default-built tier.
            ScoreFactor = 0;
            BonusFactor = 0;
            DiscountFactor = 0;
            Name = string.Empty;
            Description = string.Empty;
            Thumbnail = string.Empty;
        }

        /// <summary>
        /// The factors come as floats in score, bonus, discount order, after the three ints and
        /// before the three strings. Swapping two factors compiles silently.
        /// </summary>
        public GameMembershipBase(int membershipId, int category, int requiredPoints, float scoreFactor, float bonusFactor, float discountFactor, 
                                    string name, string description, string thumbnail)
        {
            MembershipId = membershipId;
            Category = category;
            RequiredPoints = requiredPoints;
            ScoreFactor = scoreFactor;
            BonusFactor = bonusFactor;
            DiscountFactor = discountFactor;
            Name = name;
            Description = description;
            Thumbnail = thumbnail;
        }
        #endregion


        #region Properties
        public int MembershipId { get; set; }
        public int Category { get; set; }
        public int RequiredPoints { get; set; }
        public float ScoreFactor { get; set; }
        public float BonusFactor { get; set; }
        public float DiscountFactor { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Thumbnail { get; set; }
        #endregion
    }
}
