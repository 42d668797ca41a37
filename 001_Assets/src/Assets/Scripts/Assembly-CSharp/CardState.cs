/*
 * Holds the changeable values of one card. Construction and Init set Value to zero, and Reset
 * restores every other field to fixed starting numbers.
 */
using System;

[Serializable]
public class CardState
{
	public int Value;

	public int GroupId;

	public int Skips;

	public int Order;

	public byte Area;

	public CardState()
	{
		this.Init();
	}

	public void Init()
	{
		this.Value = 0;
		this.Reset();
	}

	public int GetIndex()
	{
		return this.Value - 1;
	}

	public void Reset()
	{
		this.GroupId = 99;
		this.Skips = 0;
		this.Order = 0;
		this.Area = 80;
	}

	public void DecrementSkips()
	{
		// A negative count is also forced back to zero.
		if (this.Skips <= 0)
		{
			this.Skips = 0;
		}
		else
		{
			this.Skips--;
		}
	}
}
