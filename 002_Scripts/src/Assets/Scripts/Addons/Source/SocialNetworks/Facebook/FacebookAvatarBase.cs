/*
 * Fetches a Facebook user's profile fields and picture through the Graph API for the ID in
 * _FacebookID, checking the shared FacebookManager cache first. Each fetch method links the
 * manager and looks up a cached FacebookUserProfile. It then either calls its completion hook at
 * once or sends an FB.API request, whose callback fills the profile, optionally caches it and
 * calls the hook. Subclasses override OnProfileDataComplete and OnProfilePicComplete to show the
 * result, and the base versions do nothing. Failed or empty responses never reach a hook.
 */
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using FacebookUtils = com.mirifen.fw.core.facebook.FacebookUtils;

namespace JalraNix.Addons
{
    public abstract class FacebookAvatarBase : MonoActorBase
    {
        public string _FacebookID = string.Empty;
        public bool _UseFullName = true;
        public bool _DebugResults = true;
        public bool _CacheResults = true;
        public Text _ProfileName;

        /// <summary>
        /// Both fetch paths and their callbacks share this field. Each Fetch call replaces it, and
        /// a callback writes into whichever object the field holds when the response arrives.
        /// </summary>
        protected FacebookUserProfile _facebookUserProfile = null;
        private FacebookManager _facebookManager = null;

        /// <summary>
        /// Requested picture size in pixels, passed to GetPictureURL; it stays 150 by 150 because
        /// it is private and nothing in the class changes it.
        /// </summary>
        private int _Width = 150;
        private int _Height = 150;

        public enum FacebookProfileFields
        {
            FIRST_NAME = 0,
            LAST_NAME = 1,
            EMAIL = 2,
            BIRTHDAY = 3,
            LOCATION = 4
        };

        /// <summary>
        /// Resolves the manager lazily. Both Fetch methods call this before any request, so the
        /// callbacks can use _facebookManager without a null check.
        /// </summary>
        private void LinkExternalManagers()
        {
            if (_facebookManager == null)
            {
                _facebookManager = FacebookManager.Instance;
            }
        }

        public void FetchProfileData()
        {
            if (string.IsNullOrEmpty(_FacebookID) == false)
            {
                LinkExternalManagers();
                _facebookUserProfile = _facebookManager.GetUserProfileData(_FacebookID);
                // A null lookup is treated as a cache miss, and a fresh empty profile is made for
                // the callback to fill. Only three fields are requested, so birthday and location
                // stay empty unless the response carries them anyway.
                if (_facebookUserProfile == null) // user not in cache
                {
                    _facebookUserProfile = new FacebookUserProfile();
                    List<string> profileFields = new List<string>() { "first_name", "last_name", "email" };
                    FB.API(FacebookUtils.GetProfileDataURL(_FacebookID, profileFields), Facebook.Unity.HttpMethod.GET, ProfileDataCallback);
                }
                else
                {
                    OnProfileDataComplete();
                }
            }
        }

        public void FetchProfilePic()
        {
            if (_FacebookID != string.Empty)
            {
                LinkExternalManagers();
                _facebookUserProfile = _facebookManager.GetUserProfileData(_FacebookID);
                // A cached profile without a texture still triggers a request, and the cached
                // object is reused so its text fields are kept.
                if (_facebookUserProfile == null || _facebookUserProfile.ProfileTexture == null) // user or picture not in cache
                {
                    if (_facebookUserProfile == null)
                    {
                        _facebookUserProfile = new FacebookUserProfile();
                    }
                    FB.API(FacebookUtils.GetPictureURL(_FacebookID, _Width, _Height), Facebook.Unity.HttpMethod.GET, ProfilePictureCallback);
                }
                else
                {
                    OnProfilePicComplete();
                }
            }
        }

        protected void ProfilePictureCallback(IGraphResult result)
        {
            //Only care for success data for now with non-zero images
            if (string.IsNullOrEmpty(result.Error) && result.Texture != null)
            {
                _facebookUserProfile.FbID = _FacebookID;
                _facebookUserProfile.ProfileTexture = result.Texture;

                //cache the data so don't have to call again
                if (_CacheResults == true)
                {
                    _facebookManager.AddUserProfileData(_facebookUserProfile);
                }

                OnProfilePicComplete();
            }

            // The result is handed to the manager whether or not it succeeded.
            if (_DebugResults == true)
            {
                _facebookManager.OnFacebookResult(result);
            }
        }

        protected void ProfileDataCallback(IGraphResult result)
        {
            //only care for success data with non-empty profile data
            if (string.IsNullOrEmpty(result.Error) && string.IsNullOrEmpty(result.RawResult) == false)
            {
                Dictionary<string, string> profileData = FacebookUtils.FromJsonToDict(result.RawResult);
                // A response without an id is ignored, which leaves the profile as created and
                // calls no hook.
                if (profileData.ContainsKey("id"))
                {
                    // Reset clears the text fields but not ProfileTexture, so a picture already
                    // fetched into this object survives.
                    _facebookUserProfile.Reset();
                    _facebookUserProfile.FbID = profileData["id"];
                    SetFieldData(profileData, "first_name");
                    SetFieldData(profileData, "last_name");
                    SetFieldData(profileData, "email");
                    SetFieldData(profileData, "birthday");
                    SetFieldData(profileData, "location");

                    //cache the data so don't have to call again
                    if (_CacheResults == true)
                    {
                        _facebookManager.AddUserProfileData(_facebookUserProfile);
                    }

                    OnProfileDataComplete();
                }
            }

            if (_DebugResults == true)
            {
                _facebookManager.OnFacebookResult(result);
            }
        }

        /// <summary>
        /// Copies one JSON value into the matching profile property. Absent keys and names outside
        /// the five cases are skipped, leaving the property unchanged.
        /// </summary>
        private void SetFieldData(Dictionary<string, string> profileData, string field)
        {
            if (profileData.ContainsKey(field))
            {
                switch (field)
                {
                    case "first_name":
                        _facebookUserProfile.FirstName = profileData[field];
                        break;

                    case "last_name":
                        _facebookUserProfile.LastName = profileData[field];
                        break;

                    case "email":
                        _facebookUserProfile.Email = profileData[field];
                        break;

                    case "birthday":
                        _facebookUserProfile.BirthDay = profileData[field];
                        break;

                    case "location":
                        _facebookUserProfile.Location = profileData[field];
                        break;
                }
            }
        }

        /// <summary>
        /// These hooks run once cached or freshly fetched data is in _facebookUserProfile.
        /// </summary>
        protected virtual void OnProfilePicComplete()
        {
        }

        protected virtual void OnProfileDataComplete()
        {
        }
    }
}
