/*
 * Shows the fetched profile in Unity UI by turning the texture into a sprite on _ProfilePic and
 * writing the name into the base class's _ProfileName; either target may be left unassigned.
 */
using UnityEngine;
using UnityEngine.UI;

namespace JalraNix.Addons
{
    public class FacebookAvatarUI : FacebookAvatarBase
    {
        public Image _ProfilePic;

        protected override void OnProfilePicComplete()
        {
            if (_ProfilePic != null)
            {
                // The sprite spans the whole texture and has its pivot at the bottom-left corner.
                _ProfilePic.sprite = Sprite.Create(_facebookUserProfile.ProfileTexture, new Rect(0, 0, _facebookUserProfile.ProfileTexture.width, _facebookUserProfile.ProfileTexture.height), new Vector2(0, 0));
            }
        }

        protected override void OnProfileDataComplete()
        {
            if (_ProfileName != null)
            {
                _ProfileName.text = _UseFullName == true ? _facebookUserProfile.GetFullName() : _facebookUserProfile.FirstName;
            }
        }
    }
}
