/*
 * Talks to a game backend over HTTP POST. Each public call builds an op code and a comma- or
 * pipe-joined op data string, signs them with an MD5 digest that includes the access token, and
 * serializes a form struct to JSON. SendWebRequest then sends it to an endpoint name appended to
 * _WebServerURI. A coroutine waits for the reply, classifies the body text as success or error,
 * and calls the matching callback. Fetch operations clear a cached list when they send and refill
 * it from the parsed reply; the synchronous getters and Is... checks only read those caches. The
 * account id and token in every form and digest come from InitAccess or the serialized defaults,
 * and the getters return empty or default data until the matching fetch has succeeded.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using JalraNix;
using JalraNix.Utilities;

namespace JalraNix.Addons.TongitsWarsApi
{
    /// <summary>
    /// Beyond the data types, the instance holds only the serialized connection settings and the
    /// per-feature caches; everything else is rebuilt for each request.
    /// </summary>
    public class TongitsWarsApiManager : MonoSingletonBase<TongitsWarsApiManager>
    {
        #region STRUCTURES

        /// <summary>
        /// Per-user progress record for one game task, joined to GameTasksData by TaskId.
        /// </summary>
        [Serializable]
        public struct UserTasksData
        {
            public string TaskId;
            /// <summary>
            /// Integer text: IsTaskCompleted converts it with Convert.ToInt32, so a value that does
            /// not parse makes that check throw.
            /// </summary>
            public string TierStatus;
            /// <summary>
            /// Sent back as the third pipe-separated field when SetUserTasks encodes this record.
            /// </summary>
            public string PrizeStatus;
            public string TaskDate;

            /// <summary>
            /// This mutates the struct value itself, so a copy read from a
            /// List&lt;UserTasksData&gt; indexer changes only that copy; the list entry changes
            /// only if the modified struct is stored back.
            /// </summary>
            public void SetTierStatus(string status)
            {
                TierStatus = status;
            }
            public void SetPrizeStatus(string status)
            {
                PrizeStatus = status;
            }
        };

        /// <summary>
        /// One tournament entry from the get-tournament-list reply. The constructor sets every
        /// field to an empty string, so an instance made with new reads "" rather than null.
        /// </summary>
        [Serializable]
        public class LeagueListData
        {
            public string TournamentId;
            public string Season;
            public string Title;
            public string WinType;
            public string ImageUrl;
            public string PrizeUrl;
            public string StartDate;
            public string EndDate;

            public LeagueListData()
            {
                TournamentId = string.Empty;
                Season = string.Empty;
                Title = string.Empty;
                WinType = string.Empty;
                ImageUrl = string.Empty;
                PrizeUrl = string.Empty;
                StartDate = string.Empty;
                EndDate = string.Empty;
            }
        };

        /// <summary>
        /// One leaderboard row from get-tournament-details; rank and score stay as the text the
        /// server sent.
        /// </summary>
        [Serializable]
        public class LeagueRankingsData
        {
            public string Rank;
            public string AcctId;
            public string Name;
            public string Avatar;
            public string Value;

            public LeagueRankingsData()
            {
                Rank = string.Empty;
                AcctId = string.Empty;
                Name = string.Empty;
                Avatar = string.Empty;
                Value = string.Empty;
            }
        };

        /// <summary>
        /// One prize row from get-tournament-details and the type GetClaimablePrize returns. Status
        /// is numeric text: IsPending compares it as the string "1", while GetClaimablePrize parses
        /// it as an integer.
        /// </summary>
        [Serializable]
        public class LeaguePrizeData
        {
            public string PrizeId;
            public string Rank;
            public string Value;
            public string Status;
            public string GoldConversion;
            public string PrizeUnit;
            public string Description;
            public string AcctId;

            public LeaguePrizeData()
            {
                // The constructor and Reset share one code path, so a reset instance equals the
                // all-empty value that GetClaimablePrize returns when nothing matches.
                Reset();
            }

            public void Reset()
            {
                PrizeId = string.Empty;
                Rank = string.Empty;
                Value = string.Empty;
                Status = string.Empty;
                GoldConversion = string.Empty;
                PrizeUnit = string.Empty;
                Description = string.Empty;
                AcctId = string.Empty;
            }

            public bool IsPending()
            {
                // Only the exact text "1" counts here. GetClaimablePrize would parse "01" as 1 as
                // well.
                return Status == "1";
            }
            public bool IsMajorPrize()
            {
                // Major means a LOAD, CASH or FONE unit. GOLD, any other unit and an empty unit
                // all return false.
                return IsLoadPrize() || IsCashPrize() || PrizeUnit == "FONE";
            }
            public bool IsGoldPrize()
            {
                return PrizeUnit == "GOLD";
            }
            public bool IsLoadPrize()
            {
                return PrizeUnit == "LOAD";
            }
            public bool IsCashPrize()
            {
                return PrizeUnit == "CASH";
            }
        };

        
        
        

        /// <summary>
        /// Request body for the tw-op and fl-op endpoints. JsonUtility writes the fields under
        /// these exact lowercase names, so renaming a field changes the JSON the server receives.
        /// </summary>
        [Serializable]
        struct TWFormData
        {
            public string acct_id;
            public string client_id;
            public string op_code;
            public string op_data;
            public string digest;
        };

        /// <summary>
        /// Single parse target for every tw-op reply. Each operation reads only the fields it
        /// needs, and FromJsonOverwrite leaves fields absent from the reply at the values set in
        /// the constructor.
        /// </summary>
        [Serializable]
        class TWResponseData
        {
            public string Result;
            public string Error;

            public AppLinksData[] AppLinks;
            public UserAppLinksData[] UserAppLinks;
            public GameTasksData[] GameTasks;
            public UserTasksData[] UserTasks;
            public SpinWinData SpinWin;
            public string TournamentId;
            public LeagueListData[] LeagueList;
            public LeaguePrizeData[] LeaguePrizes;
            public LeagueRankingsData[] LeagueRankings;

            public TWResponseData()
            {
                Result = string.Empty;
                Error = string.Empty;
                TournamentId = string.Empty;
                LeagueList = null;
                LeagueRankings = null;
                LeaguePrizes = null;
                AppLinks = null;
                UserAppLinks = null;
                // SpinWin starts as a default struct. When the reply has no SpinWin object, the
                // spin callbacks therefore receive zeros, false and null strings.
                SpinWin = new SpinWinData();
                GameTasks = null;
                UserTasks = null;
            }
        };
        #endregion

        /// <summary>
        /// Endpoint names appended to _WebServerURI. The specific operation travels separately in
        /// the form's op_code field.
        /// </summary>
        private const string TW_OP_CODE = "tw-op";
        private const string FL_OP_CODE = "fl-op";
        private const string GT_OP_CODE = "gt-op";

        /// <summary>
        /// Base address for every request. SendWebRequest concatenates it directly with the
        /// endpoint name, so it must end with its own separator, for example a base ending in a
        /// slash followed by tw-op.
        /// </summary>
        [SerializeField]
        private string _WebServerURI = string.Empty;

        /// <summary>
        /// Written into client_id of every TWFormData built by GeneratePostData.
        /// </summary>
        [SerializeField]
        string _AppId = "1000";
        /// <summary>
        /// Written into acct_id of every TW and GT form and compared with LeaguePrizeData.AcctId in
        /// GetClaimablePrize; InitAccess overwrites it.
        /// </summary>
        [SerializeField]
        string _ClientId = "0";
        /// <summary>
        /// Mixed into every digest. IsInitialized treats any non-empty value as ready, so the
        /// default "0" already passes that check.
        /// </summary>
        [SerializeField]
        string _AccessToken = "0";

        StringUnityEvent _onWebResponse = new StringUnityEvent();
        StringUnityEvent _onWebError = new StringUnityEvent();
        
        /// <summary>
        /// Caches filled by the fetch operations. Each getter returns the live list, so a caller
        /// holding one sees it emptied as soon as the next fetch of that kind starts.
        /// </summary>
        List<StaticAdsData> _staticAds = new List<StaticAdsData>();
        List<AppLinksData> _appLinks = new List<AppLinksData>();
        List<UserAppLinksData> _userAppLinks = new List<UserAppLinksData>();
        List<GameTasksData> _gameTasks = new List<GameTasksData>();
        List<UserTasksData> _userTasks = new List<UserTasksData>();
        List<LeagueListData> _leagueList = new List<LeagueListData>();
        List<LeagueRankingsData> _leagueRankings = new List<LeagueRankingsData>();
        List<LeaguePrizeData> _leaguePrizes = new List<LeaguePrizeData>();

        protected override void InitSingleton()
        {
            InitWebService();
        }
        public override void LinkExternalManagers()
        {
        }
        
        #region COMMON

        void InitWebService()
        {
        }

        /// <summary>
        /// Builds the full URL from the base address and endpoint name and starts the coroutine.
        /// This method returns at once; the callbacks run later on the main thread when the
        /// coroutine resumes after the request completes.
        /// </summary>
        void SendWebRequest(string opCode, string postData, UnityAction<string> onResponse, UnityAction<string> onError)
        {
            if (onResponse != null)
            {
                _onWebResponse.RemoveAllListeners();
                _onWebResponse.AddListener(onResponse);
            }

            if (onError != null)
            {
                _onWebError.RemoveAllListeners();
                _onWebError.AddListener(onError);
            }

            StartCoroutine(CoSendWebRequest(_WebServerURI + opCode, postData, onResponse, onError));
        }
        /// <summary>
        /// Sends postData as a UTF-8 JSON body. When the request finishes, it routes either the
        /// reply body or the transport error text to exactly one of the two callbacks.
        /// </summary>
        IEnumerator CoSendWebRequest(string url, string postData, UnityAction<string> onResponse, UnityAction<string> onError)
        {
            UnityWebRequest webRequest = new UnityWebRequest(url, "POST");
            byte[] bodyRaw = new System.Text.UTF8Encoding().GetBytes(postData);
            webRequest.uploadHandler = new UploadHandlerRaw(bodyRaw);
            webRequest.downloadHandler = new DownloadHandlerBuffer();
            webRequest.SetRequestHeader("Content-Type", "application/json");

            // Suspends the coroutine until the request completes or fails; no timeout is set here,
            // so it waits as long as UnityWebRequest does.
            yield return webRequest.SendWebRequest();            
            
            string response = string.Empty;
            // isNetworkError covers only connection-level failures. A reply with an HTTP error
            // status still reaches the body check below and is judged by its text alone.
            if (!webRequest.isNetworkError)
            {
                response = webRequest.downloadHandler.text;

                if (IsSuccessfulResponse(response))
                {
                    TraceLog("WWW Response: " + response);
                    if (onResponse != null) onResponse(response);
                }
                else
                {
                    TraceLog("WWW Error: " + response);
                    if (onError != null) onError(response);
                }
            }
            else
            {
                TraceLog("WWW Error: " + webRequest.error);
                if (onError != null) onError(webRequest.error);
            }
        }
        /// <summary>
        /// Classifies a reply by its body text: exactly "200" passes, and so does any body without
        /// the lowercase substring "error". For example, {"Result":"OK"} passes, {"Error":"901"}
        /// also passes because the match is case-sensitive, and {"error":"x"} fails. Callers such
        /// as OpLinkApp therefore still inspect Error fields on the success path.
        /// </summary>
        bool IsSuccessfulResponse(string response)
        {
            bool isSuccess = false;
            if (response == "200" || response.IndexOf("error") == -1)
            {
                isSuccess = true;
            }
            return isSuccess;
        }
        /// <summary>
        /// Hashes the op code, token and op data joined with colons. For example, op
        /// "set-app-link", token "abc" and data "12,u9" hash the text "set-app-link:abc:12,u9".
        /// </summary>
        string GenerateDigest(string opCode, string opData)
        {
            return StringUtils.MD5Hash(opCode + ":" + _AccessToken + ":" + opData);
        }
        /// <summary>
        /// Fills the TW form from the serialized ids, the op code and data, and the digest computed
        /// over that same op code and data.
        /// </summary>
        TWFormData GeneratePostData(string opCode, string opData)
        {
            TWFormData postData = new TWFormData();
            postData.acct_id = _ClientId;
            postData.client_id = _AppId;
            postData.op_code = opCode;
            postData.op_data = opData;
            postData.digest = GenerateDigest(opCode, opData);
            return postData;
        }

        #endregion

        #region ACCOUNTS

        /// <summary>
        /// Replaces the account id and token used by every later form and digest. Requests already
        /// sent keep the values their form was built with.
        /// </summary>
        public void InitAccess(string clientId, string accessToken)
        {
            _ClientId = clientId;
            _AccessToken = accessToken;
        }
        /// <summary>
        /// True for any non-empty token. GetPromotions, ValidateLink, LinkApp, ValidateOrder and
        /// FulfillOrder check it before sending; the other operations do not.
        /// </summary>
        public bool IsInitialized()
        {
            return !string.IsNullOrEmpty(_AccessToken);
        }

        #endregion

        #region APP LINK

        public List<AppLinksData> GetAppLinks()
        {
            return _appLinks;
        }
        /// <summary>
        /// Linear search of the cached app links by AppId. When nothing matches, or before
        /// GetAppLinks has succeeded, it returns a default struct whose string fields are null.
        /// </summary>
        public AppLinksData GetAppLink(string appId)
        {
            AppLinksData appLink = new AppLinksData();
            foreach (AppLinksData data in _appLinks)
            {
                if (data.AppId == appId)
                {
                    appLink = data;
                    break;
                }
            }
            return appLink;
        }
        public List<UserAppLinksData> GetUserAppLinks()
        {
            return _userAppLinks;
        }
        /// <summary>
        /// Same lookup over the user's own links. A result with a null AppId means no cached link
        /// exists for that app.
        /// </summary>
        public UserAppLinksData GetUserAppLink(string appId)
        {
            UserAppLinksData appLink = new UserAppLinksData();
            foreach (UserAppLinksData data in _userAppLinks)
            {
                if (data.AppId == appId)
                {
                    appLink = data;
                    break;
                }
            }
            return appLink;
        }        

        public void GetAppLinks(UnityAction onSuccess, UnityAction<string> onFailure)
        {
            OpGetAppLinks(onSuccess, onFailure);
        }
        /// <summary>
        /// Empties both link caches at send time, so they stay empty if the request fails. On
        /// success, the reply's AppLinks and UserAppLinks arrays, when present, are appended in
        /// reply order, and onSuccess runs only after both lists are filled.
        /// </summary>
        void OpGetAppLinks(UnityAction onSuccess, UnityAction<string> onFailure)
        {
            string opCode = "get-app-links";
            string opData = string.Empty;
            TWFormData postData = GeneratePostData(opCode, opData);

            // A fresh parse target per request, captured by the success lambda, so overlapping
            // requests never overwrite each other's parsed fields.
            TWResponseData responseData = new TWResponseData();
            _appLinks.Clear();
            _userAppLinks.Clear();
            SendWebRequest(
                TW_OP_CODE,
                JsonUtility.ToJson(postData), 
                (jsonData) =>
                {
                    
                    // Fields missing from the reply keep their constructor values, so absent
                    // arrays stay null; the null checks below skip them instead of failing.
                    JsonUtility.FromJsonOverwrite(jsonData, responseData);
                    if (responseData.AppLinks != null)
                    {
                        foreach (AppLinksData item in responseData.AppLinks)
                        {
                            _appLinks.Add(item);
                        }
                    }
                    if (responseData.UserAppLinks != null)
                    {
                        foreach (UserAppLinksData item in responseData.UserAppLinks)
                        {
                            _userAppLinks.Add(item);
                        }
                    }
                    if (onSuccess != null)
                    {
                        onSuccess();
                    }
                }, 
                (jsonData) =>
                {
                    // The raw error text goes only to the trace log; the caller always receives
                    // the fixed code SERVICE_UNAVAILABLE.
                    TraceLog("GET APP LINKS ERROR: " + jsonData);
                    if (onFailure != null)
                    {
                        onFailure("SERVICE_UNAVAILABLE");
                    }
                }
            );            
        }

        public void SetAppLink(string appId, string externalId, UnityAction onSuccess, UnityAction<string> onFailure)
        {
            OpSetAppLink(appId, externalId, onSuccess, onFailure);
        }
        /// <summary>
        /// Sends the pair as "appId,externalId". The reply body is not parsed, and the link caches
        /// are not updated until the next GetAppLinks.
        /// </summary>
        void OpSetAppLink(string appId, string externalId, UnityAction onSuccess, UnityAction<string> onFailure)
        {
            string opCode = "set-app-link";
            string opData = appId + "," + externalId;
            TWFormData postData = GeneratePostData(opCode, opData);            
            
            SendWebRequest(
                TW_OP_CODE,
                JsonUtility.ToJson(postData),
                (jsonData) =>
                {
                    if (onSuccess != null)
                    {
                        onSuccess();
                    }
                },
                (jsonData) =>
                {
                    TraceLog("SET APP LINK ERROR: " + jsonData);
                    if (onFailure != null)
                    {
                        onFailure("SERVICE_UNAVAILABLE");
                    }
                }
            );
        }

        #endregion

        #region GAME TASKS
        public List<GameTasksData> GetGameTasks()
        {
            return _gameTasks;
        }
        /// <summary>
        /// Returns the first cached task whose TaskCode matches, or a default struct with a null
        /// TaskId, which IsTaskCompleted treats as not completed.
        /// </summary>
        GameTasksData GetGameTaskByCode(string taskCode)
        {
            GameTasksData task = new GameTasksData();
            foreach (GameTasksData data in _gameTasks)
            {
                if (data.TaskCode == taskCode)
                {
                    task = data;
                    break;
                }
            }
            return task;
        }
        /// <summary>
        /// Each named getter looks up one fixed task code in the cached catalogue, so all of them
        /// return defaults until GetGameTasks has succeeded.
        /// </summary>
        public GameTasksData GetGdprTask()
        {
            return GetGameTaskByCode("GDPR");
        }
        public GameTasksData GetProfileDataTask()
        {
            return GetGameTaskByCode("PROFILE_DATA");
        }
        public GameTasksData GetTutorialTask()
        {
            return GetGameTaskByCode("TUTORIAL");
        }
        public GameTasksData GetProfilePicTask()
        {
            return GetGameTaskByCode("PROFILE_PIC");
        }
        public GameTasksData GetExpBarTask()
        {
            return GetGameTaskByCode("PROFILE_EXP");
        }
        public GameTasksData GetBattleRulesTask()
        {
            return GetGameTaskByCode("BATTLE_RULES");
        }
        public GameTasksData GetGameMechanicsTask()
        {
            return GetGameTaskByCode("GAME_MECHANICS");
        }
        public GameTasksData GetEnemyProfileTask()
        {
            return GetGameTaskByCode("ENEMY_PROFILE");
        }

        #region TASK SETTERS
        /// <summary>
        /// Sends tier and prize status "1" for the tutorial task only when the cached user tasks do
        /// not already show it as completed. No callbacks are passed, and _userTasks is not updated
        /// locally, so a second call before the next GetGameTasks sends the update again.
        /// </summary>
        public void SetTutorialTask()
        {
            if (!IsTutorialCompleted())
            {
                SetUserTask(GetTutorialTask().TaskId, "1", "1", null, null);
            }
        }
        /// <summary>
        /// Same check-then-send pattern as SetTutorialTask, for the profile picture task.
        /// </summary>
        public void SetProfilePicTask()
        {
            if (!IsProfilePicTapped())
            {
                SetUserTask(GetProfilePicTask().TaskId, "1", "1", null, null);
            }
        }
        /// <summary>
        /// Same pattern, for the experience bar task.
        /// </summary>
        public void SetExpBarTask()
        {
            if (!IsExpBarTapped())
            {
                SetUserTask(GetExpBarTask().TaskId, "1", "1", null, null);
            }
        }
        /// <summary>
        /// Same pattern, for the battle rules task.
        /// </summary>
        public void SetBattleRulesTask()
        {
            if (!IsBattleRulesShown())
            {
                SetUserTask(GetBattleRulesTask().TaskId, "1", "1", null, null);
            }
        }
        /// <summary>
        /// Same pattern, for the game mechanics task.
        /// </summary>
        public void SetGameMechanicsTask()
        {
            if (!IsGameMechanicsShown())
            {
                SetUserTask(GetGameMechanicsTask().TaskId, "1", "1", null, null);
            }
        }
        /// <summary>
        /// Same pattern, for the enemy profile task.
        /// </summary>
        public void SetEnemyProfileTask()
        {
            if (!IsEnemyProfileShown())
            {
                SetUserTask(GetEnemyProfileTask().TaskId, "1", "1", null, null);
            }
        }
        #endregion

        public List<UserTasksData> GetUserTasks()
        {
            return _userTasks;
        }

        /// <summary>
        /// Finds the user task with the same TaskId, converts its TierStatus with Convert.ToInt32
        /// and passes the number to NumberUtils.IntToBool. A catalogue task with a null or empty
        /// TaskId, or one with no user record, yields false. A null TierStatus converts to 0, while
        /// non-numeric text makes Convert throw FormatException.
        /// </summary>
        bool IsTaskCompleted(GameTasksData gameTask)
        {            
            bool isTaskCompleted = false;
            if (!string.IsNullOrEmpty(gameTask.TaskId))
            {
                foreach (UserTasksData data in _userTasks)
                {
                    if (data.TaskId == gameTask.TaskId)
                    {
                        isTaskCompleted = NumberUtils.IntToBool(Convert.ToInt32(data.TierStatus));
                        break;
                    }
                }
            }
            return isTaskCompleted;
        }
        public bool IsGdprGranted()
        {
            return IsTaskCompleted(GetGdprTask());
        }
        public bool IsProfileDataGranted()
        {
            return IsTaskCompleted(GetProfileDataTask());
        }
        public bool IsTutorialCompleted()
        {
            return IsTaskCompleted(GetTutorialTask());
        }
        public bool IsProfilePicTapped()
        {
            return IsTaskCompleted(GetProfilePicTask());
        }
        public bool IsExpBarTapped()
        {
            return IsTaskCompleted(GetExpBarTask());
        }
        public bool IsBattleRulesShown()
        {
            return IsTaskCompleted(GetBattleRulesTask());
        }
        public bool IsGameMechanicsShown()
        {
            return IsTaskCompleted(GetGameMechanicsTask());
        }
        public bool IsEnemyProfileShown()
        {
            return IsTaskCompleted(GetEnemyProfileTask());
        }

        public void GetGameTasks(UnityAction onSuccess, UnityAction<string> onFailure)
        {
            OpGetGameTasks(onSuccess, onFailure);
        }
        /// <summary>
        /// Clears both task caches, then on success refills the catalogue (GameTasks) and the
        /// player's statuses (UserTasks). Until this succeeds, every Is... check above returns
        /// false because the catalogue lookups yield null TaskIds.
        /// </summary>
        void OpGetGameTasks(UnityAction onSuccess, UnityAction<string> onFailure)
        {
            string opCode = "get-game-tasks";
            string opData = string.Empty;
            TWFormData postData = GeneratePostData(opCode, opData);
            
            TWResponseData responseData = new TWResponseData();
            _gameTasks.Clear();
            _userTasks.Clear();
            SendWebRequest(
                TW_OP_CODE,
                JsonUtility.ToJson(postData),
                (jsonData) =>
                {
                    JsonUtility.FromJsonOverwrite(jsonData, responseData);
                    if (responseData.GameTasks != null)
                    {
                        foreach (GameTasksData item in responseData.GameTasks)
                        {
                            _gameTasks.Add(item);
                        }
                    }
                    if (responseData.UserTasks != null)
                    {
                        foreach (UserTasksData item in responseData.UserTasks)
                        {
                            _userTasks.Add(item);
                        }
                    }
                    if (onSuccess != null)
                    {
                        onSuccess();
                    }
                },
                (jsonData) =>
                {
                    TraceLog("GET GAME TAKS ERROR: " + jsonData);
                    if (onFailure != null)
                    {
                        onFailure("SERVICE_UNAVAILABLE");
                    }
                }
            );
        }

        /// <summary>
        /// Encodes one task as "taskId|tierStatus|prizeStatus", for example "12|1|1".
        /// </summary>
        public void SetUserTask(string taskId, string tierStatus, string prizeStatus, UnityAction onSuccess, UnityAction<string> onFailure)
        {
            string taskStatus = taskId + "|" + tierStatus + "|" + prizeStatus;
            OpSetUserTask(taskStatus, onSuccess, onFailure);
        }

        /// <summary>
        /// Joins several tasks with commas, each in the pipe form: two tasks (5,1,0) and (7,2,1)
        /// give "5|1|0,7|2|1". An empty list sends an empty op data string.
        /// </summary>
        public void SetUserTasks(List<UserTasksData> userTasks, UnityAction onSuccess, UnityAction<string> onFailure)
        {
            string taskStatus = string.Empty;
            foreach (UserTasksData data in userTasks)
            {
                if (!string.IsNullOrEmpty(taskStatus))
                {
                    taskStatus += ",";
                }
                taskStatus += data.TaskId + "|" + data.TierStatus + "|" + data.PrizeStatus;
            }
            OpSetUserTask(taskStatus, onSuccess, onFailure);
        }

        /// <summary>
        /// Single and batch updates share this operation. The reply body is not parsed and the
        /// local _userTasks cache is left unchanged.
        /// </summary>
        void OpSetUserTask(string taskStatus, UnityAction onSuccess, UnityAction<string> onFailure)
        {
            string opCode = "set-user-task";
            string opData = taskStatus;
            TWFormData postData = GeneratePostData(opCode, opData);
                      
            SendWebRequest(
                TW_OP_CODE,
                JsonUtility.ToJson(postData),
                (jsonData) =>
                {
                    if (onSuccess != null)
                    {
                        onSuccess();
                    }
                },
                (jsonData) =>
                {
                    TraceLog("SET USER TASK ERROR: " + jsonData);
                    if (onFailure != null)
                    {
                        onFailure("SERVICE_UNAVAILABLE");
                    }
                }
            );
        }

        #endregion

        #region SPIN WIN
        public void GetSpinWin(UnityAction<SpinWinData> onSuccess, UnityAction<string> onFailure, string countryCode, bool isVIP)
        {
            OpGetSpinWin(onSuccess, onFailure, countryCode, isVIP);
        }

        /// <summary>
        /// Op data is the country code plus VIP_Y or VIP_N, for example "US,VIP_N". The callback
        /// receives the reply's SpinWin object, or the default struct when the reply has none.
        /// </summary>
        void OpGetSpinWin(UnityAction<SpinWinData> onSuccess, UnityAction<string> onFailure, string countryCode, bool isVIP)
        {
            string opCode = "get-spin-win";
            string opData = countryCode + "," + (isVIP ? "VIP_Y" : "VIP_N");
            TWFormData postData = GeneratePostData(opCode, opData);

            
            TWResponseData responseData = new TWResponseData();
            SendWebRequest(
                TW_OP_CODE,
                JsonUtility.ToJson(postData),
                (jsonData) =>
                {
                    JsonUtility.FromJsonOverwrite(jsonData, responseData);
                    if (onSuccess != null)
                    {
                        onSuccess(responseData.SpinWin);
                    }
                },
                (jsonData) =>
                {
                    TraceLog("GET SPIN WIN ERROR: " + jsonData);
                    if (onFailure != null)
                    {
                        onFailure("SERVICE_UNAVAILABLE");
                    }
                }
            );
        }

        public void PlaySpinWin(UnityAction<SpinWinData> onSuccess, UnityAction<string> onFailure, string countryCode, bool isVIP)
        {
            OpPlaySpinWin(onSuccess, onFailure, countryCode, isVIP);
        }

        /// <summary>
        /// Same request shape and reply handling as get-spin-win, sent under the op code
        /// play-spin-win.
        /// </summary>
        void OpPlaySpinWin(UnityAction<SpinWinData> onSuccess, UnityAction<string> onFailure, string countryCode, bool isVIP)
        {
            string opCode = "play-spin-win";
            string opData = countryCode + "," + (isVIP ? "VIP_Y" : "VIP_N");
            TWFormData postData = GeneratePostData(opCode, opData);
            
            TWResponseData responseData = new TWResponseData();
            SendWebRequest(
                TW_OP_CODE,
                JsonUtility.ToJson(postData),
                (jsonData) =>
                {
                    JsonUtility.FromJsonOverwrite(jsonData, responseData);
                    if (onSuccess != null)
                    {
                        onSuccess(responseData.SpinWin);
                    }
                },
                (jsonData) =>
                {
                    TraceLog("PLAY SPIN WIN ERROR: " + jsonData);
                    if (onFailure != null)
                    {
                        onFailure("SERVICE_UNAVAILABLE");
                    }
                }
            );
        }

        #endregion

        #region STATIC AD
        public List<StaticAdsData> GetStaticAds()
        {
            return _staticAds;
        }
        /// <summary>
        /// Returns the TargetUrl of the first cached ad with that id, or an empty string when none
        /// matches or no promotions have been fetched.
        /// </summary>
        public string GetStaticAdTargetUrlById(string adsId)
        {
            string targetUrl = string.Empty;
            foreach (StaticAdsData ad in _staticAds)
            {
                if (ad.AdsId == adsId)
                {
                    targetUrl = ad.TargetUrl;
                    break;
                }
            }
            return targetUrl;
        }

        /// <summary>
        /// Fails at once with "ERROR" when IsInitialized is false, leaving the ad cache as it was.
        /// </summary>
        public void GetPromotions(string placementTag, UnityAction onSuccess, UnityAction<string> onFailure)
        {
            if (IsInitialized())
            {
                OpGetPromotions(placementTag, onSuccess, onFailure);
            }
            else
            {
                if (onFailure != null)
                {
                    onFailure("ERROR");
                }
            }
        }
        /// <summary>
        /// Orientation is fixed to LANDSCAPE and sent after the placement tag, as "tag,LANDSCAPE".
        /// The request goes to the fl-op endpoint, and the reply is read into FLResponseData, whose
        /// StaticAds array refills the cleared _staticAds cache.
        /// </summary>
        void OpGetPromotions(string placementTag, UnityAction onSuccess, UnityAction<string> onFailure)
        {
            string orientation = "LANDSCAPE";
            string opCode = "get-promotions";
            string opData = placementTag + "," + orientation;
            TWFormData postData = GeneratePostData(opCode, opData);
            
            FLResponseData responseData = new FLResponseData();
            _staticAds.Clear();
            SendWebRequest(
                FL_OP_CODE,
                JsonUtility.ToJson(postData), 
                (jsonData) =>
                {
                    JsonUtility.FromJsonOverwrite(jsonData, responseData);
                    if (responseData.StaticAds != null)
                    {
                        foreach (StaticAdsData item in responseData.StaticAds)
                        {
                            _staticAds.Add(item);
                        }
                    }
                    if (onSuccess != null)
                    {
                        onSuccess();
                    }
                }, 
                (jsonData) =>
                {
                    TraceLog("GET PROMOTIONS ERROR: " + jsonData);
                    if (onFailure != null)
                    {
                        onFailure("SERVICE_UNAVAILABLE");
                    }
                }
            );
        }
        /// <summary>
        /// CLICK and CANCEL share OpSetAdAction. Both callbacks default to null, so callers may
        /// fire and forget.
        /// </summary>
        public void SetAdClick(string acctId, string adsId, UnityAction onSuccess = null, UnityAction<string> onFailure = null)
        {
            OpSetAdAction(acctId, adsId, "CLICK", onSuccess, onFailure);
        }
        public void SetAdCancel(string acctId, string adsId, UnityAction onSuccess = null, UnityAction<string> onFailure = null)
        {
            OpSetAdAction(acctId, adsId, "CANCEL", onSuccess, onFailure);
        }
        /// <summary>
        /// Sends "adsId,action" to the fl-op endpoint and writes the reply to the trace log on
        /// success as well as on error.
        /// </summary>
        void OpSetAdAction(string acctId, string adsId, string action, UnityAction onSuccess, UnityAction<string> onFailure)
        {
            string opCode = "set-ad-action";
            string opData = adsId + "," + action;
            TWFormData postData = GeneratePostData(opCode, opData);            

            SendWebRequest(
                FL_OP_CODE,
                JsonUtility.ToJson(postData), 
                (jsonData) =>
                {
                    TraceLog("SET ADS ACTION SUCCESS: " + jsonData);
                    if (onSuccess != null)
                    {
                        onSuccess();
                    }
                }, 
                (jsonData) =>
                {
                    TraceLog("SET ADS ACTION ERROR: " + jsonData);
                    if (onFailure != null)
                    {
                        onFailure("SERVICE_UNAVAILABLE");
                    }
                }
            );
        }

        #endregion        

        #region LEAGUE

        public List<LeagueListData> GetTournamentLeagues()
        {
            return _leagueList;
        }
        public List<LeagueRankingsData> GetTournamentRankings()
        {
            return _leagueRankings;
        }
        public List<LeaguePrizeData> GetTournamentPrizes()
        {
            return _leaguePrizes;
        }
        /// <summary>
        /// Picks the first cached prize owned by _ClientId whose Status parses below 2, so "0" and
        /// "1" qualify and "2" does not. Status is parsed only for rows whose AcctId matches, and
        /// such a row with empty or non-numeric Status makes Convert.ToInt32 throw FormatException.
        /// With no match, it returns a new LeaguePrizeData with every field empty.
        /// </summary>
        public LeaguePrizeData GetClaimablePrize()
        {
            LeaguePrizeData claimablePrize = new LeaguePrizeData();
            foreach(LeaguePrizeData data in _leaguePrizes)
            {
                if (data.AcctId == _ClientId && Convert.ToInt32(data.Status) < 2)
                {
                    claimablePrize = data;
                    break;
                }
            }
            return claimablePrize;
        }

        public void GetTournamentList(UnityAction onSuccess, UnityAction<string> onFailure)
        {
            OpGetTournamentList(onSuccess, onFailure);
        }
        /// <summary>
        /// Clears _leagueList at send time and refills it from the reply's LeagueList on success.
        /// </summary>
        void OpGetTournamentList(UnityAction onSuccess, UnityAction<string> onFailure)
        {
            string opCode = "get-tournament-list";
            string opData = string.Empty;
            TWFormData postData = GeneratePostData(opCode, opData);            
            TWResponseData responseData = new TWResponseData();
            _leagueList.Clear();
            SendWebRequest(
                TW_OP_CODE,
                JsonUtility.ToJson(postData),
                (jsonData) =>
                {
                    JsonUtility.FromJsonOverwrite(jsonData, responseData);
                    if (responseData.LeagueList != null)
                    {
                        foreach (LeagueListData item in responseData.LeagueList)
                        {
                            _leagueList.Add(item);
                        }
                    }
                    if (onSuccess != null)
                    {
                        onSuccess();
                    }
                },
                (jsonData) =>
                {
                    TraceLog("GET LEAGUE LIST ERROR: " + jsonData);
                    if (onFailure != null)
                    {
                        onFailure("SERVICE_UNAVAILABLE");
                    }
                }
            );
        }

        public void GetTournamentDetails(string leagueId, UnityAction onSuccess, UnityAction<string> onFailure)
        {
            OpGetTournamentDetails(leagueId, onSuccess, onFailure);
        }
        /// <summary>
        /// Sends the league id alone as op data. Prizes and rankings are cleared together and
        /// refilled together, so GetClaimablePrize and the rankings always describe the most
        /// recently fetched league.
        /// </summary>
        void OpGetTournamentDetails(string leagueId, UnityAction onSuccess, UnityAction<string> onFailure)
        {
            string opCode = "get-tournament-details";
            string opData = leagueId;
            TWFormData postData = GeneratePostData(opCode, opData);

            TWResponseData responseData = new TWResponseData();
            _leaguePrizes.Clear();
            _leagueRankings.Clear();
            SendWebRequest(
                TW_OP_CODE,
                JsonUtility.ToJson(postData),
                (jsonData) =>
                {
                    JsonUtility.FromJsonOverwrite(jsonData, responseData);
                    if (responseData.LeaguePrizes != null)
                    {
                        foreach (LeaguePrizeData item in responseData.LeaguePrizes)
                        {
                            _leaguePrizes.Add(item);
                        }
                    }
                    if (responseData.LeagueRankings != null)
                    {
                        foreach (LeagueRankingsData item in responseData.LeagueRankings)
                        {
                            _leagueRankings.Add(item);
                        }
                    }
                    if (onSuccess != null)
                    {
                        onSuccess();
                    }
                },
                (jsonData) =>
                {
                    TraceLog("GET LEAGUE DETAILS ERROR: " + jsonData);
                    if (onFailure != null)
                    {
                        onFailure("SERVICE_UNAVAILABLE");
                    }
                }
            );
        }

        public void SetTournamentPrize(string leagueId, string prizeId, string action, string externalId, UnityAction onSuccess, UnityAction<string> onFailure)
        {
            OpSetTournamentPrize(leagueId, prizeId, action, externalId, onSuccess, onFailure);
        }
        /// <summary>
        /// Op data joins all four values with commas, as "leagueId,prizeId,action,externalId".
        /// </summary>
        void OpSetTournamentPrize(string leagueId, string prizeId, string action, string externalId, UnityAction onSuccess, UnityAction<string> onFailure)
        {
            string opCode = "set-tournament-prize";
            string opData = leagueId + "," + prizeId + "," + action + "," + externalId;
            TWFormData postData = GeneratePostData(opCode, opData);
            
            SendWebRequest(
                TW_OP_CODE,
                JsonUtility.ToJson(postData),
                (jsonData) =>
                {
                    TraceLog("SET TOURNAMENT PRIZE RESPONSE: " + jsonData);
                    // A reply that passed IsSuccessfulResponse counts as a claim success only when
                    // the body is exactly "200". Any other body goes to onFailure unchanged,
                    // whereas the error path below always reports SERVICE_UNAVAILABLE.
                    switch (jsonData)
                    {
                        case "200":
                            if (onSuccess != null)
                            {
                                onSuccess();
                            }
                            break;
                        default:
                            if (onFailure != null)
                            {
                                onFailure(jsonData);
                            }
                            break;
                    }
                },
                (jsonData) =>
                {
                    TraceLog("SET TOURNAMENT PRIZE ERROR: " + jsonData);
                    if (onFailure != null)
                    {
                        onFailure("SERVICE_UNAVAILABLE");
                    }
                }
            );
        }

        #endregion

        #region GAME LINK

        /// <summary>
        /// Request body for the gt-link-app and gt-fulfill-order endpoints. The operations below
        /// fill only acct_id, ref_id, cmd and digest.
        /// </summary>
        [Serializable]
        struct GTFormData
        {
            public string acct_id;
            public string app_id;
            public string external_id;
            public string ref_id;
            public string cmd;
            public string password;
            public string digest;
        };

        /// <summary>
        /// Parse target for both GT replies. Which field is non-empty decides success: MobileNum
        /// for linking, SKU for orders.
        /// </summary>
        [Serializable]
        class GTResponseData
        {
            public string AccessToken;
            public string Result;
            public string Error;

            public string MobileNum;
            public string DeepLink;
            public string Thumbnail;
            public string SKU;
            public string Quantity;
            public string PlaceDate;
            public string TransactionReceipt;

            public GTResponseData()
            {
                AccessToken = string.Empty;
                Result = string.Empty;
                Error = string.Empty;
                MobileNum = string.Empty;
                DeepLink = string.Empty;
                Thumbnail = string.Empty;
                SKU = string.Empty;
                Quantity = string.Empty;
                PlaceDate = string.Empty;
                TransactionReceipt = string.Empty;
            }
        };

        /// <summary>
        /// Order details handed to ValidateOrder and FulfillOrder callers, copied from
        /// GTResponseData with Result stored as Status.
        /// </summary>
        [Serializable]
        public class GTProductData
        {
            public string Status;
            public string DeepLink;
            public string Thumbnail;
            public string SKU;
            public string Quantity;
            public string PlaceDate;
            public string TransactionReceipt;

            public GTProductData()
            {
                Status = string.Empty;
                DeepLink = string.Empty;
                Thumbnail = string.Empty;
                SKU = string.Empty;
                Quantity = string.Empty;
                PlaceDate = string.Empty;
                TransactionReceipt = string.Empty;
            }
        }


        /// <summary>
        /// Sends LINK and, on success, reports the mobile number; LinkApp sends CONFIRM and reports
        /// the deep link instead. Both fail with "ERROR" without sending when IsInitialized is
        /// false.
        /// </summary>
        public void ValidateLink(string acctId, string referenceId, UnityAction<string> onSuccess, UnityAction<string> onFailure)
        {
            if (IsInitialized())
            {
                OpLinkApp(acctId, referenceId, "LINK", onSuccess, onFailure);
            }
            else
            {
                if (onFailure != null)
                {
                    onFailure("ERROR");
                }
            }
        }
        public void LinkApp(string acctId, string referenceId, UnityAction<string> onSuccess, UnityAction<string> onFailure)
        {
            if (IsInitialized())
            {
                OpLinkApp(acctId, referenceId, "CONFIRM", onSuccess, onFailure);
            }
            else
            {
                if (onFailure != null)
                {
                    onFailure("ERROR");
                }
            }
        }
        /// <summary>
        /// The GT digest has its own layout: op code, token, reference id and command, for example
        /// "gt-link-app:abc:R1:LINK". The op code also serves as the endpoint name appended to
        /// _WebServerURI.
        /// </summary>
        void OpLinkApp(string acctId, string referenceId, string cmd, UnityAction<string> onSuccess, UnityAction<string> onFailure)
        {
            string opCode = "gt-link-app";
            string digest = StringUtils.MD5Hash(opCode + ":" + _AccessToken + ":" + referenceId + ":" + cmd);
            GTFormData postData = new GTFormData();
            postData.acct_id = _ClientId;
            postData.ref_id = referenceId;
            postData.cmd = cmd;
            postData.digest = digest;
            
            GTResponseData responseData = new GTResponseData();
            SendWebRequest(
                opCode, 
                JsonUtility.ToJson(postData), 
                (jsonData) =>
                {
                    JsonUtility.FromJsonOverwrite(jsonData, responseData);
                    // A non-empty MobileNum is the success signal. Otherwise, Error "901" is
                    // reported as ALREADY_LINKED, and every other reply, including one without an
                    // Error, as APP_UNAVAILABLE.
                    if (!string.IsNullOrEmpty(responseData.MobileNum))
                    {
                        if (onSuccess != null)
                        {
                            // The command chosen by the public entry point decides which reply
                            // field the caller receives: DeepLink for CONFIRM, MobileNum for
                            // anything else.
                            if(cmd == "CONFIRM")
                            {
                                onSuccess(responseData.DeepLink);
                            }
                            else
                            {
                                onSuccess(responseData.MobileNum);
                            }
                            
                        }
                    }
                    else
                    {
                        if (onFailure != null)
                        {
                            if (responseData.Error == "901")
                            {
                                onFailure("ALREADY_LINKED");
                            }
                            else
                            {
                                onFailure("APP_UNAVAILABLE");
                            }
                        }
                    }
                }, 
                (jsonData) =>
                {
                    TraceLog("LINK APP ERROR: " + jsonData);
                    if (onFailure != null)
                    {
                        onFailure("SERVICE_UNAVAILABLE");
                    }
                }
            );
        }

        /// <summary>
        /// VERIFY and CONFIRM share OpFulfillOrder and differ only in the command string sent and
        /// hashed.
        /// </summary>
        public void ValidateOrder(string acctId, string referenceId, UnityAction<GTProductData> onSuccess, UnityAction<string> onFailure)
        {
            if (IsInitialized())
            {
                OpFulfillOrder(acctId, referenceId, "VERIFY", onSuccess, onFailure);
            }
            else
            {
                if (onFailure != null)
                {
                    onFailure("ERROR");
                }
            }
        }

        public void FulfillOrder(string acctId, string referenceId, UnityAction<GTProductData> onSuccess, UnityAction<string> onFailure)
        {
            if(IsInitialized())
            {
                OpFulfillOrder(acctId, referenceId, "CONFIRM", onSuccess, onFailure);
            }
            else
            {
                if(onFailure != null)
                {
                    onFailure("ERROR");
                }
            }
        }
        /// <summary>
        /// Same digest layout as OpLinkApp under the op code gt-fulfill-order, for example
        /// "gt-fulfill-order:abc:R1:VERIFY".
        /// </summary>
        void OpFulfillOrder(string acctId, string referenceId, string cmd, UnityAction<GTProductData> onSuccess, UnityAction<string> onFailure)
        {
            string opCode = "gt-fulfill-order";
            string digest = StringUtils.MD5Hash(opCode + ":" + _AccessToken + ":" + referenceId + ":" + cmd);
            GTFormData postData = new GTFormData();
            postData.acct_id = _ClientId;
            postData.ref_id = referenceId;
            postData.cmd = cmd;
            postData.digest = digest;
            
            GTResponseData responseData = new GTResponseData();

            SendWebRequest(
                opCode, 
                JsonUtility.ToJson(postData), 
                (jsonData) =>
                {
                    JsonUtility.FromJsonOverwrite(jsonData, responseData);
                    // A non-empty SKU marks success, and the reply is copied into a new
                    // GTProductData. Otherwise, Error "910" maps to ORDER_UNAVAILABLE, "911" to
                    // ACCT_NOT_LINKED, and anything else to SERVICE_UNAVAILABLE.
                    if (!string.IsNullOrEmpty(responseData.SKU))
                    {
                        if (onSuccess != null)
                        {
                            onSuccess(new GTProductData
                            {
                                Status = responseData.Result,
                                DeepLink = responseData.DeepLink,
                                Thumbnail = responseData.Thumbnail,
                                SKU = responseData.SKU,
                                Quantity = responseData.Quantity,
                                PlaceDate = responseData.PlaceDate,
                                TransactionReceipt = responseData.TransactionReceipt
                            });
                        }
                    }
                    else
                    {
                        if (onFailure != null)
                        {
                            if(responseData.Error == "910")
                            {
                                onFailure("ORDER_UNAVAILABLE");
                            }
                            else if(responseData.Error == "911")
                            {
                                onFailure("ACCT_NOT_LINKED");
                            }
                            else
                            {
                                onFailure("SERVICE_UNAVAILABLE");
                            }
                        }
                    }
                }, 
                (jsonData) =>
                {
                    TraceLog("FULFILL ORDER ERROR: " + jsonData);
                    if (onFailure != null)
                    {
                        onFailure("SERVICE_UNAVAILABLE");
                    }
                }
            );
        }

        #endregion

        #region ACCOUNT LINK

        /// <summary>
        /// Catalogue entry for a linkable app, found by AppId in GetAppLink.
        /// </summary>
        [Serializable]
        public struct AppLinksData
        {
            public string AppId;
            public string AppName;
            public string Category;
            public string Description;
            public string IntegrationInfo;
            public string IconUrl;
            public string TargetUrl;
            public string Status;
        };

        /// <summary>
        /// The user's link to one app, matched to AppLinksData through AppId.
        /// </summary>
        [Serializable]
        public struct UserAppLinksData
        {
            public string LinkId;
            public string AppId;
            public string ExternalId;
            public string Status;
        };

        #endregion

        #region RESPONSE DATA STRUCTURE

        /// <summary>
        /// Task catalogue entry. TaskCode is the key the named getters search for, and TaskId joins
        /// it to UserTasksData.
        /// </summary>
        [Serializable]
        public struct GameTasksData
        {
            public string TaskId;
            public string TaskCode;
            public string Name;
            public string Category;
            public string Description;
            public string Prompt;
            public string IconUrl;
            public string TargetUrl;
            public string Tier1;
            public string Tier2;
            public string Tier3;
            public string TierPrize1;
            public string TierPrize2;
            public string TierPrize3;
            public string Status;
        };

        /// <summary>
        /// Spin state taken from the SpinWin object of a spin reply. Unlike most response types
        /// here, its status and result fields are typed int and bool.
        /// </summary>
        [Serializable]
        public struct SpinWinData
        {
            public string Title;
            public string GameInfo;
            public int GameStatus;
            public int GameRes;
            public bool ShowAlt;
            public int Result;
        }

        /// <summary>
        /// Promotion entry. AdsId is the key used by GetStaticAdTargetUrlById and sent by the ad
        /// action calls.
        /// </summary>
        [Serializable]
        public struct StaticAdsData
        {
            public string AdsId;
            public string Title;
            public string Description;
            public string ImageUrl;
            public string ThumbnailUrl;
            public string TargetUrl;
        }

        [Serializable]
        struct FLFormData
        {
            public string acct_id;
            public string placement_tag;
            public string device_orientation;
            public string ads_id;
            public string action;
            public string digest;
        };

        /// <summary>
        /// Parse target for get-promotions; of its fields, only StaticAds is read.
        /// </summary>
        [Serializable]
        class FLResponseData
        {
            public string Result;
            public string Error;
            public StaticAdsData[] StaticAds;

            public FLResponseData()
            {
                Result = string.Empty;
                Error = string.Empty;                
                StaticAds = null;                
            }
        };
        #endregion
    }    
}
