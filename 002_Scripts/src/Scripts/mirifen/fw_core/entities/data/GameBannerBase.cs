/*
 * Abstract record describing a banner: a numeric id, a view limit and a priority, with title,
 * description, image URL and target URL strings.
 */
namespace com.mirifen.fw.entities.data
{
	public abstract class GameBannerBase
	{
		#region Constructors
		/// <summary>
		/// MaxViews alone defaults to 1; every other number starts at 0 and every string starts
		/// empty.
		/// </summary>
		public GameBannerBase ()
		{
			this.BannerId = 0;
			this.MaxViews = 1;
			this.Priority = 0;

			this.Title = string.Empty;
			this.Description = string.Empty;
			this.ImageURL = string.Empty;
			this.TargetURL = string.Empty;
		}

		/// <summary>
		/// Values are stored without checks, so a negative maxViews or a null URL passes straight
		/// through.
		/// </summary>
		public GameBannerBase( int bannerId, int maxViews, int priority, 
			string title, string description, string imageURL, string targetURL )
		{
			this.BannerId = bannerId;
			this.MaxViews = maxViews;
			this.Priority = priority;

			this.Title = title;
			this.Description = description;
			this.ImageURL = imageURL;
			this.TargetURL = targetURL;
		}
		#endregion

		#region Properties
		public int BannerId { get; set; }

		public int MaxViews { get; set; }

		public int Priority { get; set; }

		public string Title { get; set; }

		public string Description { get; set; }

		public string ImageURL { get; set; }

		public string TargetURL { get; set; }
		#endregion

		#region Methods
		#endregion
	}
}
