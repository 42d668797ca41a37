// Stand-in for Firebase Authentication (Firebase.Auth) with e-mail and password: accounts created through it are kept
// in memory for the run; signing in checks the password. An account's e-mail is unverified until the run opens the
// link of a verification e-mail sent to it (OpenVerificationLink). There is no other sign-in provider.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Firebase
{
    public class FirebaseException : Exception
    {
        public FirebaseException(int errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
        }

        public int ErrorCode { get; private set; }
    }
}

namespace Firebase.Auth
{
    public enum AuthError
    {
        None = 0,
        EmailAlreadyInUse,
        UserNotFound,
        WrongPassword
    }

    public class UserProfile
    {
        public string DisplayName { get; set; }
    }

    public class FirebaseUser
    {
        private int _tokenCount;

        internal FirebaseUser(string userId, string email, string password)
        {
            UserId = userId;
            Email = email;
            Password = password;
            DisplayName = string.Empty;
        }

        public string UserId { get; private set; }

        public string Email { get; private set; }

        public string DisplayName { get; private set; }

        public bool IsEmailVerified { get; internal set; }

        public string ProviderId
        {
            get { return "password"; }
        }

        internal string Password { get; private set; }

        internal bool IsVerificationSent { get; private set; }

        /// <summary>A new ID token each time one is asked for.</summary>
        public Task<string> TokenAsync(bool forceRefresh)
        {
            _tokenCount++;
            return Task.FromResult("standin-token-" + UserId + "-" + _tokenCount);
        }

        public Task UpdateUserProfileAsync(UserProfile profile)
        {
            if (profile != null && profile.DisplayName != null)
            {
                DisplayName = profile.DisplayName;
            }
            return Task.CompletedTask;
        }

        /// <summary>Records the verification e-mail; its link is opened only by the run.</summary>
        public Task SendEmailVerificationAsync()
        {
            IsVerificationSent = true;
            return Task.CompletedTask;
        }

        /// <summary>The profile is held here, so there is nothing newer to read.</summary>
        public Task ReloadAsync()
        {
            return Task.CompletedTask;
        }
    }

    public class FirebaseAuth
    {
        private static FirebaseAuth _defaultInstance = new FirebaseAuth();

        private readonly Dictionary<string, FirebaseUser> _accounts = new Dictionary<string, FirebaseUser>(StringComparer.OrdinalIgnoreCase);

        public static FirebaseAuth DefaultInstance
        {
            get { return _defaultInstance; }
        }

        public FirebaseUser CurrentUser { get; private set; }

        /// <summary>Makes the account and signs it in; fails if the e-mail already has one.</summary>
        public Task<FirebaseUser> CreateUserWithEmailAndPasswordAsync(string email, string password)
        {
            if (_accounts.ContainsKey(email))
            {
                return Fail(AuthError.EmailAlreadyInUse, "An account already uses this e-mail address.");
            }
            FirebaseUser user = new FirebaseUser("uid" + (_accounts.Count + 1).ToString("D5"), email, password);
            _accounts.Add(email, user);
            CurrentUser = user;
            return Task.FromResult(user);
        }

        public Task<FirebaseUser> SignInWithEmailAndPasswordAsync(string email, string password)
        {
            FirebaseUser user;
            if (!_accounts.TryGetValue(email, out user))
            {
                return Fail(AuthError.UserNotFound, "No account uses this e-mail address.");
            }
            if (user.Password != password)
            {
                return Fail(AuthError.WrongPassword, "The password is wrong.");
            }
            CurrentUser = user;
            return Task.FromResult(user);
        }

        public void SignOut()
        {
            CurrentUser = null;
        }

        /// <summary>Stand-in only: forgets every account and signs out (a fresh run).</summary>
        public static void ResetStandIn()
        {
            _defaultInstance = new FirebaseAuth();
        }

        /// <summary>Stand-in only: the user opens the link of the verification e-mail sent to this address.</summary>
        public static void OpenVerificationLink(string email)
        {
            FirebaseUser user;
            if (!_defaultInstance._accounts.TryGetValue(email, out user) || !user.IsVerificationSent)
            {
                throw new InvalidOperationException("No verification e-mail was sent to " + email + ".");
            }
            user.IsEmailVerified = true;
        }

        private static Task<FirebaseUser> Fail(AuthError error, string message)
        {
            return Task.FromException<FirebaseUser>(new FirebaseException((int)error, message));
        }
    }
}
