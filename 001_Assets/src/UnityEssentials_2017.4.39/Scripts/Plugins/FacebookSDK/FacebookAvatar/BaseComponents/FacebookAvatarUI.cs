/*
 * Displays a fetched Facebook profile with uGUI. The profile texture becomes a sprite that covers
 * the whole texture, and the name label shows either the full name or the first name, depending on
 * _UseFullName.
 */
using UnityEngine;
using UnityEngine.UI;

public class FacebookAvatarUI : com.mirifen.fw.core.facebook.FacebookAvatarBase
{		
	public Image _ProfilePic;

	protected override void OnProfilePicComplete (){
		this._ProfilePic.sprite = Sprite.Create(this._facebookUserProfile.ProfileTexture, new Rect(0, 0, this._facebookUserProfile.ProfileTexture.width, this._facebookUserProfile.ProfileTexture.height), new Vector2(0, 0));
	}     

	protected override void OnProfileDataComplete() {
		if (this._ProfileName != null)
		{
			this._ProfileName.text = this._UseFullName == true ? this._facebookUserProfile.GetFullName () : this._facebookUserProfile.FirstName;
		}
	}   
}
