/*
 * Abstract data holder for a player's account profile: account and user names, personal and
 * contact details, login, connection and device kinds, city and country, four dates, and integer
 * membership, event id and status. It performs no validation or formatting, and every property is
 * publicly settable.
 */
using System;

namespace JalraNix.Entities
{
    public abstract class UserProfileBase
    {
        public UserProfileBase()
        {
            // AcctId is text, so its unset value is an empty string rather than zero.
            AcctId = string.Empty;
            UserName = string.Empty;
            FirstName = string.Empty;
            LastName = string.Empty;
            Email = string.Empty;
            Gender = string.Empty;
            FullAddress = string.Empty;
            LoginType = string.Empty;
            ConnectionType = string.Empty;
            DeviceType = string.Empty;
            GeoCity = string.Empty;
            GeoCountry = string.Empty;
            // The birth, player-since, last-login and VIP-expiry dates all start at
            // DateTime.MinValue. Code that compares VipExpiryDate with the current time will
            // therefore treat an unset value as already past.
            BirthDate = default(DateTime);
            PlayerSinceDate = default(DateTime);
            LastLoginDate = default(DateTime);
            VipExpiryDate = default(DateTime);
            Membership = 0;
            EventId = 0;
            Status = 0;
        }

        /// <summary>
        /// The nineteen arguments are positional: twelve strings, then four dates, then three ints,
        /// each copied straight to the matching property. Swapping two arguments of the same type
        /// compiles without any warning.
        /// </summary>
        public UserProfileBase(string acctId, string userName, string firstName, string lastName, string email, string gender,
            string fullAddress, string loginType, string connectionType, string deviceType, string geoCity, string geoCountry,
            DateTime birthDate, DateTime playerSinceDate, DateTime lastLoginDate, DateTime vipExpiryDate, int membership,
            int eventId, int status)
        {
            AcctId = acctId;
            UserName = userName;
            FirstName = firstName;
            LastName = lastName;
            Email = email;
            Gender = gender;
            FullAddress = fullAddress;
            LoginType = loginType;
            ConnectionType = connectionType;
            DeviceType = deviceType;
            GeoCity = geoCity;
            GeoCountry = geoCountry;
            BirthDate = birthDate;
            PlayerSinceDate = playerSinceDate;
            LastLoginDate = lastLoginDate;
            VipExpiryDate = vipExpiryDate;
            Membership = membership;
            EventId = eventId;
            Status = status;
        }

        public string AcctId { get; set; }
        public string UserName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Gender { get; set; }
        public string FullAddress { get; set; }
        public string LoginType { get; set; }
        public string ConnectionType { get; set; }
        public string DeviceType { get; set; }
        public string GeoCity { get; set; }
        public string GeoCountry { get; set; }
        public DateTime BirthDate { get; set; }
        public DateTime PlayerSinceDate { get; set; }
        public DateTime LastLoginDate { get; set; }
        public DateTime VipExpiryDate { get; set; }
        public int Membership { get; set; }
        public int EventId { get; set; }
        public int Status { get; set; }
    }
}
