/*
 * Holds one player's end-of-round result: a status, a hand value, and paired payout-unit and score
 * fields per category. The constructor and Reset both go through Init, which zeroes every field
 * and sets the status to NONE. ClearScores zeroes only the score fields and keeps the payout units
 * and status. The two totals differ in size: the score total adds eight fields including
 * ExtraScore, while the payout total adds seven.
 */
using JalraNix;
using UnityEngine;
using System;

[System.Serializable]
public class EndResult {

	public GameState.GameStatus Status;
	public int HandsValue;

	public int NormalPayoutUnits;
	public int NormalScore;
	public int TongitsPayoutUnits;
	public int TongitsScore;
	public int SecretsPayoutUnits;
	public int SecretsScore;
    public int BonusPayoutUnits;
	public int BonusScore;
	public int BurnedPayoutUnits;
	public int BurnedScore;
	public int FightPayoutUnits;
	public int FightScore;
	public int DeltaPayoutUnits;
	public int DeltaScore;
	public int ExtraScore;

    #region Constructors
    public EndResult() {
        Init();
    }
    #endregion

    #region Public Methods
    public void Init() {
		Status = GameState.GameStatus.NONE; 
		HandsValue = 0;

		NormalPayoutUnits = 0;
		NormalScore = 0;
		TongitsPayoutUnits = 0;
		TongitsScore = 0;
		SecretsPayoutUnits = 0;
		SecretsScore = 0;
		BonusPayoutUnits = 0;
		BonusScore = 0;
		BurnedPayoutUnits = 0;
		BurnedScore = 0;
		FightPayoutUnits = 0;
		FightScore = 0;
		DeltaPayoutUnits = 0;
		DeltaScore = 0;
		ExtraScore = 0;
	}

	public void Reset() {
		Init();
	}

	public void ClearScores() {
		NormalScore = 0;
		TongitsScore = 0;
		SecretsScore = 0;
		BonusScore = 0;
		BurnedScore = 0;
		FightScore = 0;
		DeltaScore = 0;
		ExtraScore = 0; 
	}

	public bool HasBurned() {
		// Burned is flagged only by exactly -1 in BurnedPayoutUnits. Zero, other negatives and
		// positives all read as not burned.
		return BurnedPayoutUnits == -1;
	}

	public int GetTotalScore() {
		return NormalScore + TongitsScore + SecretsScore + BonusScore + BurnedScore + FightScore + DeltaScore + ExtraScore;
	}

	public int GetTotalPayoutUnits() {
		return NormalPayoutUnits + TongitsPayoutUnits + SecretsPayoutUnits + BonusPayoutUnits + BurnedPayoutUnits + FightPayoutUnits + DeltaPayoutUnits;
	}
    #endregion
}
