/// <summary>
/// Invitation between two integer account ids for a bet and a battle, with a state enum.
/// InvitationStatus.SENT is another name for INVITED, the same state the default constructor sets,
/// so comparing against either gives the same result.
/// </summary>
public class UserInvitation
{
	public enum InvitationState
	{
		INVITED,
		ACCEPTED,
		RESERVED,
		DENIED
	}

	public static class InvitationStatus
	{
		public const InvitationState SENT = InvitationState.INVITED;
	}

	public int FromAcctId { get; set; }

	public int ToAcctId { get; set; }

	public int BetId { get; set; }

	public int BattleId { get; set; }

	public UserInvitation.InvitationState Status { get; set; }

	public UserInvitation()
	{
		this.FromAcctId = 0;
		this.ToAcctId = 0;
		this.BetId = 0;
		this.BattleId = 0;
		this.Status = UserInvitation.InvitationState.INVITED;
	}

	public UserInvitation(int fromAcctId, int toAcctId, int betId, int battleId, UserInvitation.InvitationState status)
	{
		this.FromAcctId = fromAcctId;
		this.ToAcctId = toAcctId;
		this.BetId = betId;
		this.BattleId = battleId;
		this.Status = status;
	}
}
