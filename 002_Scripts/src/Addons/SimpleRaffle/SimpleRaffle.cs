/*
 * Keeps a local copy of raffle games, winners and the user's own entries fetched from a web
 * server, and sends play and prize-claim requests to it. Each public call (Initialize, PlayRaffle,
 * ClaimPrize) first replaces the shared success and failure listeners. It then builds its form
 * data and an MD5 token, and SendRequest adds the common fields and starts a coroutine that posts
 * the form. The coroutine routes a successful reply by request kind to a handler that updates the
 * cached state and fires the request-complete event, which in turn fires the success listener. The
 * listener slots are shared, so when calls overlap the replies all reach the most recently
 * registered callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

namespace JalraNix.Addons.SimpleRaffle
{
	/// <summary>
	/// Singleton component whose containers and events are created in InitSingleton rather than in
	/// field initializers.
	/// </summary>
	public class SimpleRaffle : MonoSingletonBase<SimpleRaffle>
	{
		/// <summary>
		/// Shape of the INIT reply that JsonUtility fills; field names must match the JSON keys or
		/// the arrays stay null.
		/// </summary>
		[System.Serializable]
		public class RaffleGameData
		{
			public RaffleGame[] RaffleGames;
			public RaffleWinner[] RaffleWinners;
			public RaffleUserEntry[] RaffleUserEntries;

			public RaffleGameData()
			{
				RaffleGames = null;
				RaffleWinners = null;
				RaffleUserEntries = null;
			}
		}

		private enum Requests 
		{
			INIT,
			PLAY,
			CLAIM
		}

		/// <summary>
		/// Serialized, so Inspector values replace these defaults; with an empty URL SendRequest
		/// sends nothing and no callback fires.
		/// </summary>
		[SerializeField] string _WebServerURL		= "https://raffle.example/simple-raffle/index.php";
		/// <summary>
		/// Used only inside the hashed token, never sent as a form field.
		/// </summary>
		[SerializeField] string _ApiKey 			= "YOUR_API_KEY";

		/// <summary>
		/// Single listener slots shared by all requests; each public call clears and re-adds them.
		/// </summary>
		private UnityEvent							_onSuccess;
		private StringUnityEvent					_onFailure;
		/// <summary>
		/// Fired by a reply handler after a successful reply; the public methods wire it to invoke
		/// _onSuccess.
		/// </summary>
		private UnityEvent							_onRequestComplete;

		private DataManager<int, RaffleGame> 		_raffleGames;
		private DataManager<int, RaffleWinner>		_raffleWinners;
		private List<RaffleUserEntry>				_raffleUserEntries;

		/// <summary>
		/// Supplies AcctId for every request's "id" field and token; Initialize replaces it with
		/// the caller's profile.
		/// </summary>
		private RaffleUserProfile					_userProfile;

		private bool								_isInitialized;

		/// <summary>
		/// Handle of the current countdown step, kept so RestartNextDrawCountdown can stop the
		/// chain before starting a new one.
		/// </summary>
		private Coroutine							_coNextDrawCountdown;

		protected override void InitSingleton()
		{
			_onSuccess				= new UnityEvent();
			_onFailure				= new StringUnityEvent();
			_onRequestComplete		= new UnityEvent();

			_raffleGames 			= new DataManager<int, RaffleGame>();
			_raffleWinners			= new DataManager<int, RaffleWinner>();
			_raffleUserEntries		= new List<RaffleUserEntry>();

			_userProfile 			= new RaffleUserProfile();

			_isInitialized 			= false;
		}

		public override void LinkExternalManagers()
		{
		}

		public List<RaffleGame> GetRaffleGames() 
		{ 
			return _raffleGames.GetDataList((int)DataManager<int, RaffleGame>.Field.KEY); 
		}

		public RaffleGame GetRaffleGameById(int raffleId) 
		{ 
			return _raffleGames.GetData(raffleId); 
		}

		public List<RaffleUserEntry> GetUserEntries()	
		{ 
			return _raffleUserEntries; 
		}
		
		/// <summary>
		/// Scans every cached winner and collects those for the given raffle; returns an empty list
		/// when none match.
		/// </summary>
		public List<RaffleWinner> GetRaffleWinnersById(int raffleId)
		{
			List<RaffleWinner> winners = new List<RaffleWinner>();
			
			foreach(RaffleWinner winner in _raffleWinners.GetDataList((int)DataManager<int, RaffleWinner>.Field.VALUE))
			{
				if(winner.RaffleId == raffleId)
				{
					winners.Add(winner);
				}
			}
			
			return winners;
		}

		/// <summary>
		/// A user entry's Status is its ticket count, raised by one per successful play in
		/// UpdateUserEntry; 0 when the user has no entry.
		/// </summary>
		public int GetUserRaffleTickets(int raffleId) 
		{ 
			RaffleUserEntry userEntry 		= GetUserRaffleTicketById(raffleId);
			return (userEntry != null ) ? userEntry.Status : 0;
		}

		private RaffleUserEntry GetUserRaffleTicketById(int raffleId)
		{
			RaffleUserEntry userEntry				= null;

			foreach(RaffleUserEntry entry in _raffleUserEntries)
			{
				if(entry.RaffleId == raffleId)
				{
					userEntry 	= entry;
					break;
				}
			}

			return userEntry;
		}

		/// <summary>
		/// Smallest positive RemainingSecs across games, where 0 means none is pending; for games
		/// at 30, 0 and 12 seconds the result is 12.
		/// </summary>
		public long GetNearestRaffleSecs()
		{
			long nearest				= 0;

			foreach(RaffleGame raffle in GetRaffleGames())
			{
				if(raffle.RemainingSecs > 0)
				{
					if(nearest == 0 || raffle.RemainingSecs < nearest)
					{
						nearest			= raffle.RemainingSecs;
					}
				}
			}

			return nearest;
		}
		
		/// <summary>
		/// Returns the first matching winner in the order GetDataList gives for the VALUE field, or
		/// null.
		/// </summary>
		public RaffleWinner GetLatestRaffleWinner(int raffleId)
		{
			RaffleWinner winner			= null;

			foreach(RaffleWinner entry in _raffleWinners.GetDataList((int)DataManager<int, RaffleWinner>.Field.VALUE))
			{
				if(entry.RaffleId == raffleId)
				{
					winner 	= entry;
					break;
				}
			}

			return winner;
		} 
		
		/// <summary>
		/// Returns the first winner record for the account whose Status is 0, or null, rather than
		/// a bool.
		/// </summary>
		public RaffleWinner HasUserWon(string acctId)
		{
			RaffleWinner winner					= null;

			foreach(RaffleWinner entry in _raffleWinners.GetDataList((int)DataManager<int, RaffleWinner>.Field.KEY))
			{
				if(entry.AcctId == acctId && entry.Status == 0)
				{
					winner 	= entry;
					break;
				}
			}

			return winner;
		} 

		public bool IsInitialized()
		{ 
			return _isInitialized;
		}

		#region RULES

		/// <summary>
		/// Checks local rules only: cooldown from the stored last-entry time, then the ticket cap.
		/// With CooldownMins 10 and an entry exactly 10 minutes ago, 10 is not greater than 10, so
		/// "503" is returned. When no time is stored, the 1970 default makes the elapsed minutes
		/// large enough to pass. Once past the cooldown, Status 3 against MaxTotalEntry 3 gives
		/// "502", and anything lower, or no entry at all, gives "200".
		/// </summary>
		public string ValidateRaffle(RaffleGame raffleGame)
		{
			string statusCode			= "503";

			int raffleId 				= raffleGame.RaffleId;

			DateTime lastRaffleEntry	= JalraNix.Utilities.DateTimeUtils.StrToDate(AppPrefs.GetString( GetLastRaffleEntryKey(raffleId), "1970-01-01 00:00:00" ));
			long elapsedMinutes 			= JalraNix.Utilities.DateTimeUtils.GetTimeDiff(lastRaffleEntry, DateTime.Now, 
																		JalraNix.Utilities.DateTimeUtils.TimeIntervals.MINUTES);

			if((elapsedMinutes > raffleGame.CooldownMins || raffleGame.CooldownMins == 0) )
			{
				RaffleUserEntry userEntry 		= GetUserRaffleTicketById(raffleId);

				if(userEntry != null)
				{
					if(userEntry.Status >= raffleGame.MaxTotalEntry)
					{	
						statusCode 	= "502";
					}
					else
					{	
						statusCode 	= "200";
					}
				}
				else
				{
					statusCode 	= "200";
				}
			}

			return statusCode;
		}

		#endregion

		#region PUBLIC_SERVICE

		/// <summary>
		/// Clears _isInitialized so IsInitialized reports false until PopulateGameData completes.
		/// </summary>
		public void Initialize(RaffleUserProfile userProfile, UnityAction onSuccess, UnityAction<string> onFailure)
		{
			SetListeners(onSuccess, onFailure);
			
			_userProfile		= userProfile;
			_isInitialized 		= false;
			
			OpInitialize(userProfile, () => _onSuccess.Invoke());
		}

		public void PlayRaffle(int raffleId, bool isVIP, UnityAction onSuccess, UnityAction<string> onFailure)
		{
			SetListeners(onSuccess, onFailure);

			OpPlayRaffle(raffleId, isVIP, () => _onSuccess.Invoke());
		}

		public void ClaimPrize(int raffleId, int donation, UnityAction onSuccess, UnityAction<string> onFailure)
		{
			SetListeners(onSuccess, onFailure);

			OpClaimPrize(raffleId, donation, () => _onSuccess.Invoke());
		}

		#endregion

		#region SERVICE_UTILITIES

		/// <summary>
		/// A null callback leaves its event empty, so that outcome then notifies no one.
		/// </summary>
		private void SetListeners(UnityAction onSuccess, UnityAction<string> onFailure)
		{
			_onSuccess.RemoveAllListeners();
			if(onSuccess != null) 
				_onSuccess.AddListener(onSuccess);
			
			_onFailure.RemoveAllListeners();
			if(onFailure != null) 
				_onFailure.AddListener(onFailure);
		}

		/// <summary>
		/// Per-raffle preference key built from the product name without spaces; product "My Game"
		/// with raffle 7 gives "MyGame-RR-7". OnPlayRaffle writes this key and ValidateRaffle reads
		/// it.
		/// </summary>
		private string GetLastRaffleEntryKey(int raffleId)
		{
			return (Application.productName.Replace(" ", string.Empty)+"-RR-"+raffleId.ToString());
		}

		#endregion

		#region REQUEST_HANDLERS

		private void SetRequestCompleteListener(UnityAction onRequestComplete)
		{
			_onRequestComplete.RemoveAllListeners();
			if(onRequestComplete != null) 
				_onRequestComplete.AddListener(onRequestComplete);
		}

		/// <summary>
		/// The token hashes the API key, the AcctId of _userProfile (already replaced by
		/// Initialize) and the request name.
		/// </summary>
		private void OpInitialize(RaffleUserProfile userProfile, UnityAction onRequestComplete)
		{
			Dictionary<string, string> formData			= new Dictionary<string, string>();
			
			SetRequestCompleteListener(onRequestComplete);

			formData.Add("un", userProfile.UserName);
			formData.Add("fn", userProfile.FirstName);
			formData.Add("ln", userProfile.LastName);
			formData.Add("av", userProfile.Avatar);
			formData.Add("gy", userProfile.GeoCity);
			formData.Add("gc", userProfile.GeoCountry);

			SendRequest(Requests.INIT, 
				JalraNix.Utilities.StringUtils.MD5Hash(_ApiKey+":"+_userProfile.AcctId+":"+Requests.INIT.ToString()), formData);
		}

		/// <summary>
		/// The play type "2" or "1" goes both into the form and into the hash, so the two always
		/// agree.
		/// </summary>
		private void OpPlayRaffle(int raffleId, bool isVIP, UnityAction onRequestComplete)
		{
			Dictionary<string, string> formData			= new Dictionary<string, string>();

			SetRequestCompleteListener(onRequestComplete);

			string playTypeId	= isVIP ? "2" : "1";

			formData.Add("ri", raffleId.ToString());
			formData.Add("iv", playTypeId);

			SendRequest(Requests.PLAY, 
				JalraNix.Utilities.StringUtils.MD5Hash(_ApiKey+":"+_userProfile.AcctId+":"+Requests.PLAY.ToString()+":"+raffleId.ToString()+":"+playTypeId), formData);
		}

		/// <summary>
		/// ClaimPrize passes its raffleId argument in as winnerId; it is sent as "wi" and also
		/// included in the token hash.
		/// </summary>
		private void OpClaimPrize(int winnerId, int donation, UnityAction onRequestComplete)
		{		
			Dictionary<string, string> formData			= new Dictionary<string, string>();

			_onRequestComplete.RemoveAllListeners();
			if(onRequestComplete != null) _onRequestComplete.AddListener(onRequestComplete);

			formData.Add("wi", winnerId.ToString());
			formData.Add("da", donation.ToString());

			SendRequest(Requests.CLAIM, 
				JalraNix.Utilities.StringUtils.MD5Hash(_ApiKey+":"+_userProfile.AcctId+":"+Requests.CLAIM.ToString()+":"+winnerId.ToString()), formData);
		}

		#endregion

		#region POST_METHODS

		/// <summary>
		/// Extra form keys must not repeat "req", "id" or "time", because Dictionary.Add throws on
		/// a duplicate key.
		/// </summary>
		private void SendRequest(Requests request, string accessToken, Dictionary<string, string> additionalFormData = null)
		{
			if(!string.IsNullOrEmpty(_WebServerURL))
			{
				Dictionary<string, string> formData		= new Dictionary<string, string>();
				formData.Add("req", request.ToString());
				formData.Add("id", _userProfile.AcctId);
				formData.Add("time", accessToken);

				if(additionalFormData != null)
				{
					foreach(KeyValuePair<string, string> entry in additionalFormData)
					{
						formData.Add(entry.Key, entry.Value);
					}
				}

				StartCoroutine(CoSendRequest(request, formData));
			}
		}

		/// <summary>
		/// Only a network error takes the error path; any reply body, whatever its HTTP status, is
		/// judged by IsSuccessfulResponse. For PLAY, the raffle id is read back from the "ri" form
		/// field.
		/// </summary>
		private IEnumerator CoSendRequest(Requests request, Dictionary<string, string> formData)
		{
			UnityWebRequest www = UnityWebRequest.Post(_WebServerURL, formData);
			
			yield return www.SendWebRequest();

			if (!www.isNetworkError)
			{
				string jsonResponse		= www.downloadHandler.text;

				if(IsSuccessfulResponse(jsonResponse))
				{
					switch(request)
					{
						case Requests.INIT:
							PopulateGameData(jsonResponse);
							break;
						
						case Requests.PLAY:
							OnPlayRaffle(jsonResponse, Convert.ToInt32(formData["ri"]));
							break;

						case Requests.CLAIM:
							OnClaimPrize(jsonResponse);
							break;
					}
				}
				else
				{
					TraceLog("WS Error: [403]");
					_onFailure.Invoke(jsonResponse);
				}
			}
			else
			{
				TraceLog("WS Error: ["+www.error+"]");
				_onFailure.Invoke(www.error);
			}
		}

		/// <summary>
		/// Accepts exactly "200" or any text longer than three characters; "403" or an empty body
		/// fails, while an eight-character reply passes.
		/// </summary>
		private bool IsSuccessfulResponse(string response)
		{
			bool isSuccessful 		= false;

			if(response == "200" || response.Length > 3) 
				isSuccessful 		= true;
			
			return isSuccessful;
		}

		#endregion

		#region ORP_UTILITIES

		/// <summary>
		/// Each collection is cleared before refilling so nothing from an earlier INIT remains. The
		/// complete event fires last, so the success callback sees the filled data and
		/// IsInitialized returns true.
		/// </summary>
		private void PopulateGameData(string jsonData)
		{
			TraceLog("GAME DATA: "+jsonData);

			RaffleGameData gameData		= JsonUtility.FromJson<RaffleGameData>(jsonData);

			_raffleGames.ClearList();
			foreach (RaffleGame raffleGame in gameData.RaffleGames)
			{
				_raffleGames.PutData(raffleGame.RaffleId, raffleGame);
			}

			_raffleWinners.ClearList();
			foreach (RaffleWinner winner in gameData.RaffleWinners)
			{
				_raffleWinners.PutData(winner.WinnerId, winner);
			}

			_raffleUserEntries.Clear();
			foreach (RaffleUserEntry entry in gameData.RaffleUserEntries)
			{
				_raffleUserEntries.Add(entry);
			}

			RestartNextDrawCountdown();

			_isInitialized				= true;
			_onRequestComplete.Invoke();
		}

		private void RestartNextDrawCountdown()
		{
			if(_coNextDrawCountdown != null)
			{
				StopCoroutine(_coNextDrawCountdown);
			}
			_coNextDrawCountdown 		= StartCoroutine(CoNextDrawCountdown());
		}
		/// <summary>
		/// Each step waits one second, decrements every game's remaining seconds, then starts a new
		/// step and stores its handle so a restart stops the newest one.
		/// </summary>
		private IEnumerator CoNextDrawCountdown()
		{
			yield return new WaitForSeconds(1f);

			foreach(RaffleGame raffle in GetRaffleGames())
			{
				raffle.DecrementRemainingSecs();
			}

			_coNextDrawCountdown 		= StartCoroutine(CoNextDrawCountdown());
		}

		/// <summary>
		/// A successful play reply is exactly eight characters and is parsed with Convert.ToInt32.
		/// The local timestamp saved here starts the cooldown that ValidateRaffle checks, and any
		/// other length goes to the failure listener.
		/// </summary>
		private void OnPlayRaffle(string jsonData, int raffleId)
		{
			TraceLog("PLAY RAFFLE: "+jsonData);
			
			if(jsonData.Length == 8)
			{
				AppPrefs.SetString(GetLastRaffleEntryKey(raffleId),  JalraNix.Utilities.DateTimeUtils.DateToStr(DateTime.Now, "yyyy-MM-dd HH:mm:ss"));
				UpdateUserEntry(raffleId, Convert.ToInt32(jsonData));

				_onRequestComplete.Invoke();
			}
			else
			{
				_onFailure.Invoke(jsonData);
			}
		}

		/// <summary>
		/// Raises the ticket count of the first entry for the raffle, or adds a new entry with
		/// Status 1 when none exists.
		/// </summary>
		private void UpdateUserEntry(int raffleId, int dateId)
		{
			bool isFound			= false;

			foreach(RaffleUserEntry userEntry in _raffleUserEntries)
			{
				if(userEntry.RaffleId == raffleId)
				{
					userEntry.Status++;
					isFound 		= true;
					break;
				}
			}

			if(!isFound)
			{
				_raffleUserEntries.Add(new RaffleUserEntry { RaffleId = raffleId, Status = 1 });
			}
		}

		/// <summary>
		/// Only the exact reply "200" counts as a completed claim; any other text is passed to the
		/// failure listener.
		/// </summary>
		private void OnClaimPrize(string jsonData)
		{
			TraceLog("CLAIM PRIZE: "+jsonData);

			if(jsonData == "200")
			{
				_onRequestComplete.Invoke();
			}
			else
			{
				_onFailure.Invoke(jsonData);
			}
		}

		#endregion
	}
}
