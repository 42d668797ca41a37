/*
 * Base component that fetches a Facebook user's name fields and profile picture through the Graph
 * API and passes the results to subclasses through OnProfileDataComplete and OnProfilePicComplete.
 * Each fetch first looks for a profile cached in FacebookManager; on a hit it calls the hook at
 * once. Otherwise it stores a new empty FacebookUserProfile in _facebookUserProfile and calls
 * FB.API, whose callback fills that same object, caches it if enabled, and then calls the hook.
 * Both fetches share _facebookUserProfile, so starting one replaces the object the other may still
 * be filling. With _DebugResults set, each Graph result is also passed to
 * FacebookManager.OnFacebookResult.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

namespace com.mirifen.fw.core.facebook
{
	public abstract class FacebookAvatarBase : MonoBehaviour
	{	
		public string _FacebookID = string.Empty; 
		public Text _ProfileName;
		public bool _UseFullName = true;
		public bool _DebugResults = true;
		public bool _CacheResults = true;

		/// <summary>
		/// The requested picture size in pixels, used both for the Graph picture URL and for the
		/// texture that UserImage allocates.
		/// </summary>
		private int _Width = 150;
		private int _Height = 150;       
               
        protected FacebookUserProfile _facebookUserProfile = null;                    
        public enum FacebookProfileFields { FIRST_NAME, LAST_NAME, EMAIL, BIRTHDAY, LOCATION };


        public void FetchProfileData ()
        {
            // An empty ID means nothing is fetched and no hook is called.
            if (this._FacebookID != string.Empty)
            {
                this._facebookUserProfile = FacebookManager.Instance.GetUserProfileData(this._FacebookID);

                if (this._facebookUserProfile == null)
                {
                    //No profile found start fetch                          
                    this._facebookUserProfile = new FacebookUserProfile ();

                    // Only these three fields are requested, but ProfileDataCallback also reads
                    // birthday and location if the response contains them.
                    List<string> profileDataFields = new List<string>();
                    profileDataFields.Add("first_name");
                    profileDataFields.Add("last_name");
                    profileDataFields.Add("email");

                    Facebook.Unity.FB.API(FacebookUtils.GetProfileDataURL(this._FacebookID, profileDataFields), Facebook.Unity.HttpMethod.GET, this.ProfileDataCallback);
                }
                else
                {                    
                    this.OnProfileDataComplete();                    
                }
            }

            
        }

		public void FetchProfilePic ()
		{
			if(this._FacebookID != string.Empty)
			{
				this._facebookUserProfile = FacebookManager.Instance.GetUserProfileData(this._FacebookID);

				// A cached profile without a texture still triggers a request; the callback then
				// writes the texture into that cached object.
				if(this._facebookUserProfile == null || this._facebookUserProfile.ProfileTexture == null)
				{
					if(this._facebookUserProfile == null)
					{
						this._facebookUserProfile = new FacebookUserProfile ();
					}
                    Facebook.Unity.FB.API(FacebookUtils.GetPictureURL(this._FacebookID, this._Width, this._Height), Facebook.Unity.HttpMethod.GET, this.ProfilePictureCallback);
				}
				else
				{
					this.OnProfilePicComplete();
				}
			}
		}

		/// <summary>
		/// Loads the picture with WWW instead of the Graph call. It allocates a DXT1 texture of
		/// _Width by _Height, waits for the download, loads the image into that texture, and then
		/// calls the hook. It does nothing without an ID and a profile object.
		/// </summary>
		private IEnumerator UserImage()
		{	
			if(this._FacebookID != string.Empty && this._facebookUserProfile != null)
			{
				WWW url = new WWW("https://graph.facebook.com/" + this._FacebookID + "/picture?type=large");
				
				this._facebookUserProfile.ProfileTexture = new Texture2D (this._Width, this._Height, TextureFormat.DXT1, false);	
				
				yield return url;
				
				url.LoadImageIntoTexture (this._facebookUserProfile.ProfileTexture);
				
				this.OnProfilePicComplete();
			}
			else
			{
				yield return null;
			}			
		}

		protected void ProfilePictureCallback(Facebook.Unity.IGraphResult result)
		{
            // If the request failed or returned no texture, the profile is left untouched and the
            // hook is skipped; the debug report below still runs.
            if(string.IsNullOrEmpty(result.Error) == true && result.Texture != null)
			{
				this._facebookUserProfile.FbID = this._FacebookID;
				this._facebookUserProfile.ProfileTexture = result.Texture;

				// The cache lookup keeps a profile that is already cached, which this callback may
				// be updating in place, from being added twice.
				if(this._CacheResults == true && FacebookManager.Instance.GetUserProfileData(this._FacebookID) == null)
				{
					FacebookManager.Instance.AddUserProfileData(this._facebookUserProfile);
				}

				this.OnProfilePicComplete();
			}

			if(this._DebugResults == true)
			{
				FacebookManager.Instance.OnFacebookResult(result);
			}
		}

		protected void ProfileDataCallback(Facebook.Unity.IGraphResult result)
		{
            // If there is an error or an empty response, the profile is left alone and
            // OnProfileDataComplete is not called.
            if (string.IsNullOrEmpty(result.Error) == true && string.IsNullOrEmpty(result.RawResult) == false)
            {
                Dictionary<string, string> profileData = FacebookUtils.FromJsonToDict(result.RawResult);

                // A response without an id is ignored in the same way.
                if (profileData.ContainsKey("id"))
                {
                                        
                    // Reset clears the strings left from any earlier fill but keeps
                    // ProfileTexture, so a picture fetched earlier survives.
                    this._facebookUserProfile.Reset();
                    this._facebookUserProfile.FbID = profileData["id"];

                    this.SetFieldData(profileData, "first_name");
                    this.SetFieldData(profileData, "last_name");
                    this.SetFieldData(profileData, "email");
                    this.SetFieldData(profileData, "birthday");
                    this.SetFieldData(profileData, "location");    
                    
                    if (this._CacheResults)
                    {
                        FacebookManager.Instance.AddUserProfileData(this._facebookUserProfile);
                    }

                    this.OnProfileDataComplete();                                        
                }            
            }

            if (this._DebugResults)
            {
                FacebookManager.Instance.OnFacebookResult(result);
            }
        }

        /// <summary>
        /// Copies one key into the matching profile property. A missing key, or a field name that
        /// has no case, leaves that property as it is, which is empty after Reset.
        /// </summary>
        private void SetFieldData(Dictionary<string, string> profileData, string field) {
            if (profileData.ContainsKey(field))
            {
                switch(field)
                {
                    case "first_name":                                           
                        this._facebookUserProfile.FirstName = profileData[field];
                    break;                    
                    
                    case "last_name":
                      this._facebookUserProfile.LastName = profileData[field];
                    break;

                    case "email":
                        this._facebookUserProfile.Email = profileData[field];
                    break;

                    case "birthday":
                        this._facebookUserProfile.BirthDay = profileData[field];
                    break;

                    case "location":
                        this._facebookUserProfile.Location = profileData[field];
                    break;
                }
            } 

        }   
        
        /// <summary>
        /// These are the subclass hooks, called after a cache hit or a successful callback; the
        /// base versions do nothing.
        /// </summary>
        protected virtual void OnProfilePicComplete(){}

        protected virtual void OnProfileDataComplete(){}
	}
}
