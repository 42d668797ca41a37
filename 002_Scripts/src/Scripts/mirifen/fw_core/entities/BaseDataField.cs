namespace com.mirifen.fw.entities
{
	/// <summary>
	///  BaseDataField class, holds a pair of Label:Value strings
	/// </summary>
	public abstract class BaseDataField
	{
		/// <summary>
		/// The default constructor uses empty strings, while the second stores its arguments as
		/// given, null included.
		/// </summary>
		public BaseDataField()
		{
			DataLabel = string.Empty;
			DataValue = string.Empty;
		}

		public BaseDataField( string dataLabel, string dataValue )
		{
			DataLabel = dataLabel;
			DataValue = dataValue;
		}

		public string DataLabel { get; set; }
		public string DataValue { get; set; }
	}
}
