/*
 * Holds one Facebook user's id, names, email, birthday, location and profile texture. The
 * constructor and Reset set all six strings to empty, so reads never see null, while
 * ProfileTexture is null only at construction and Reset leaves it unchanged. SetProfileData
 * overwrites all six strings at once, using empty defaults for any that are omitted.
 */
using UnityEngine;

namespace com.mirifen.fw.core.facebook
{
	public class FacebookUserProfile
	{	
		public FacebookUserProfile() {            
            this.Reset();            
            this.ProfileTexture = null;
        }

        public string FbID
        {
            get;
            set;
        }

        public string FirstName
        {
            get;
            set;
        }

        public string LastName
        {
            get;
            set;
        } 

        public string Email
        {
            get;
            set;
        }

        public string BirthDay
        {
            get;
            set;
        }

        public string Location
        {
            get;
            set;
        }

        public Texture2D ProfileTexture
        {
            get;
            set;
        }	

        public void Reset()
        {
            this.FbID = string.Empty;
            this.FirstName = string.Empty;
            this.LastName = string.Empty;
            this.Email = string.Empty;
            this.BirthDay = string.Empty;
            this.Location = string.Empty;
        }	 

		public void SetProfileData(string fbID = "", string firstName = "", string lastName = "", string email = "", string birthDay = "", string location = "")
		{			
			this.FbID = fbID;
			this.FirstName = firstName;
			this.LastName = lastName;
			this.Email = email;
            this.BirthDay = birthDay;
            this.Location = location;
        }

		/// <summary>
		/// The separating space is always added; for example, first name "A" with an empty last
		/// name gives "A " with a trailing space.
		/// </summary>
		public string GetFullName()
		{
			return this.FirstName + " " + this.LastName;
		}
	}
}
