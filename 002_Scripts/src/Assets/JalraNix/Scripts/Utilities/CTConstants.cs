namespace JalraNix.Utilities
{
	/// <summary>
	/// Shared constants of the app
	/// </summary>
	public static class CTConstants
	{
		// sort mode for DataManager.GetDataList and CollectionUtils.SortValuesByKey: by key, ascending (= SORT_ASC)
		public const int BY_KEY_ASC = CollectionUtils.SORT_ASC;
	}
}
