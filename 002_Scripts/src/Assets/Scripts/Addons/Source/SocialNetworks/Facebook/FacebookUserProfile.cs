/*
 * Holds one Facebook user's profile: the ID, five text fields and an optional picture texture.
 * Reset empties the text fields but leaves ProfileTexture alone, so profile and picture data can
 * be filled into one object at different times.
 */
using UnityEngine;
using Facebook.Unity;

namespace JalraNix.Addons
{
    public class FacebookUserProfile
    {
        public FacebookUserProfile()
        {
            Reset();

            ProfileTexture = null;
        }

        // setters + getters
        public string FbID { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string BirthDay { get; set; }
        public string Location { get; set; }

        public Texture2D ProfileTexture { get; set; }

        // reset all members
        public void Reset()
        {
            FbID = string.Empty;
            FirstName = string.Empty;
            LastName = string.Empty;
            Email = string.Empty;
            BirthDay = string.Empty;
            Location = string.Empty;
        }

        // helper methods to set data all at once
        public void SetProfileData(string fbID = "", string firstName = "", string lastName = "", string email = "", string birthDay = "", string location = "")
        {
            // Overwrites all six text fields, using empty strings for any omitted argument, and
            // leaves the texture untouched.
            FbID = fbID;
            FirstName = firstName;
            LastName = lastName;
            Email = email;
            BirthDay = birthDay;
            Location = location;
        }

        // helper method to return full name
        public string GetFullName()
        {
            // An empty last name leaves a trailing space; for example, "Ana" and "" give "Ana ".
            return FirstName + " " + LastName;
        }
    }
}
