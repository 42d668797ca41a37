/*
 * Owned-item entry that forwards the item id and quantity to UserItemBase.
 */
using JalraNix.Entities;

public class UserItem : UserItemBase
{
	public UserItem()
	{
	}

	public UserItem(int itemId, int quantity) : base(itemId, quantity)
	{
	}
}
