/*
 * Abstract data holder pairing an item id with a quantity. Both start at zero, and nothing here
 * limits the quantity's range.
 */
namespace JalraNix.Entities
{
    public abstract class UserItemBase
    {
        public UserItemBase()
        {
            ItemId = 0;
            Quantity = 0;
        }

        public UserItemBase(int itemId, int quantity)
        {
            ItemId = itemId;
            Quantity = quantity;
        }

        public int ItemId { get; set; }
        public int Quantity { get; set; }
    }
}
