/*
 * Wraps the PlayFab client SDK behind the RemoteDataProvider overrides: sign-up, sign-in, user
 * data, player statistics, friends, a friend leaderboard, account recovery and two cloud script
 * calls, all asynchronous through success and failure callbacks. After a successful sign-in or
 * sign-up, the account's credentials stay in instance fields. EnsureLoggedInAndDo uses them to log
 * in again before a call when the SDK holds no session. RetryOrFail re-authenticates once and
 * repeats a call with hasExpired set to true when the server rejects the session. Errors become
 * user-facing text through FullErrorMessage. SaveState and LoadState persist the credential fields
 * between runs, and Start must run before any request so the title id and global request settings
 * are in place.
 */
using System;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using BranchThirdParty_MiniJSON;
using SecPlayerPrefs;
using UnityEngine.Assertions;
using UnityEngine;
using PlayFab.Json;

namespace Core
{
    /// <summary>
    /// Every public operation reports exactly one outcome: onSuccess, or onFailure with the PlayFab
    /// error and a readable message. The operations that need a session share one pattern:
    /// EnsureLoggedInAndDo wraps the request, and the request's error handler hands off to
    /// RetryOrFail with the caller's hasExpired flag.
    /// </summary>
    public class PlayFabRemoteDataProvider : RemoteDataProvider
    {
        [SerializeField] private string developmentTitleId;
        [SerializeField] private string releaseTitleId;
		/// <summary>
		/// Copied into PlayFabSettings.RequestTimeout in Start, so the value counts in milliseconds
		/// and covers every request this class sends.
		/// </summary>
		[SerializeField] private int requestTimeOutInMilliseconds;

        /// <summary>
        /// Single SecurePlayerPrefs key holding all five credential fields as one JSON string.
        /// SaveState, LoadState and DeleteSavedState all use this key.
        /// </summary>
        private const string persistenceKey = "playfab-remote-data-provider-offline-data";
        /// <summary>
        /// Unset until Start runs. It is sent with the login, registration and recovery-email
        /// requests.
        /// </summary>
        private string titleId;

        private string playFabId;
        /// <summary>
        /// Holds "facebook" or "email" after a successful sign-in or sign-up. Authenticate treats
        /// any value other than "facebook", including null or empty, as a username and password
        /// account.
        /// </summary>
        private string accountType;
        private string username;
        /// <summary>
        /// Kept in memory and persisted by SaveState so that Authenticate can log in again without
        /// asking the user.
        /// </summary>
        private string password;
        private string facebookAccessToken;

        /// <summary>
        /// Chooses the development or release title id from the DebugToggles singleton flag. It
        /// then writes the global PlayFabSettings that every later PlayFabClientAPI call in this
        /// class relies on.
        /// </summary>
        public void Start()
        {
            titleId = Singleton<Models.DebugToggles>.Instance.useDevelopmentTitleOnPlayFab ? developmentTitleId : releaseTitleId;
            PlayFabSettings.TitleId = titleId;
            PlayFabSettings.RequestType = WebRequestType.HttpWebRequest;
            PlayFabSettings.RequestTimeout = requestTimeOutInMilliseconds;
        }

        /// <summary>
        /// Creates an account by logging in with CreateAccount = true. The call counts as a success
        /// only when PlayFab reports the account as newly created. Logging into an account that
        /// already exists is turned into a failure carrying a synthesized AccountAlreadyLinked
        /// error with HttpCode 200 and the message "Account already exists."
        /// </summary>
        public override void SignUpWithFacebook(string accessToken, Action onSuccess, Action<PlayFabError, string> onFailure)
        {
            LoginWithFacebookRequest request = new LoginWithFacebookRequest
            {
                TitleId = titleId,
                AccessToken = accessToken,
                CreateAccount = true
            };
            PlayFabClientAPI.LoginWithFacebook(request,
                (LoginResult result) =>
                {
                    // Assigned before the NewlyCreated check, so on the "already exists" path the
                    // provider still holds the existing account's id, even though the caller
                    // receives a failure.
                    playFabId = result.PlayFabId;
                    if (result.NewlyCreated)
                    {
                        accountType = "facebook";
                        // Only the token is kept for Facebook accounts. Authenticate replays it
                        // through BasicSignInWithFacebook when the session must be renewed.
                        facebookAccessToken = accessToken;
                        onSuccess();
                    }
                    else
                    {
                        PlayFabError error = new PlayFabError();
                        error.HttpCode = 200;
                        error.Error = PlayFabErrorCode.AccountAlreadyLinked;
                        onFailure(error, "Account already exists.");
                    }
                },
                (PlayFabError error) => {
                    onFailure(error, FullErrorMessage(error));
                });
        }

        /// <summary>
        /// Attaches username, email and password to the currently logged-in account. On success it
        /// stores the username echoed back by PlayFab.
        /// </summary>
        public override void AddUsernameAndPassword(string username, string email, string password, Action onSuccess, Action<PlayFabError, string> onFailure, bool hasExpired = false)
        {
            EnsureLoggedInAndDo(
                () =>
                {
                    AddUsernamePasswordRequest request = new AddUsernamePasswordRequest
                    {
                        Username = username,
                        Email = email,
                        Password = password
                    };

                    PlayFabClientAPI.AddUsernamePassword(request,
                        (AddUsernamePasswordResult result) =>
                        {
                            this.username = result.Username;
                            onSuccess();
                        },
                        (PlayFabError error) =>
                        {
                            // First attempt runs with hasExpired false. A session error triggers
                            // one re-authentication and a second call with hasExpired true. If
                            // that second call fails, its error goes straight to onFailure, so a
                            // request is sent at most twice.
                            RetryOrFail(error, hasExpired, 
                                () =>
                                    AddUsernameAndPassword(username, email, password, onSuccess, onFailure, true),
                                () =>
                                    onFailure(error, FullErrorMessage(error)));
                        }
                    );
                }, 
                onFailure);
        }

        /// <summary>
        /// Decides whether a failed request deserves one more attempt. The attempt happens only
        /// when this is the first try and the error is InvalidSessionTicket or NotAuthenticated. In
        /// that case it re-authenticates with the stored credentials and runs onRetry. Every other
        /// combination calls onFail.
        /// </summary>
        private void RetryOrFail(PlayFabError error, bool hasExpired, Action onRetry, Action onFail)
        {
            if (hasExpired)
            {
                onFail();
            }
            else if (error.Error == PlayFabErrorCode.InvalidSessionTicket || error.Error == PlayFabErrorCode.NotAuthenticated)
            {
                // If re-authentication itself fails, its error and message are dropped. onFail
                // reports the original request error that started the retry.
                Authenticate(onRetry, (authError, message) => 
                    onFail());
            }
            else
            {
                onFail();
            }
        }

        /// <summary>
        /// Logs in again using whichever credentials the last sign-in stored. Example: after
        /// SignIn("bob", "pw"), accountType is "email", so this calls BasicSignIn("bob", "pw",
        /// ...).
        /// </summary>
        private void Authenticate(Action onSuccess, Action<PlayFabError, string> onFailure)
        {
            if (accountType == "facebook")
            {
                BasicSignInWithFacebook(facebookAccessToken, onSuccess, onFailure);
            }
            else
            {
                BasicSignIn(username, password, onSuccess, onFailure);
            }
        }

        /// <summary>
        /// Plain username and password login. It updates only playFabId; callers set the other
        /// credential fields themselves once their follow-up reads succeed.
        /// </summary>
        private void BasicSignIn(string username, string password, Action onSuccess, Action<PlayFabError, string> onFailure)
        {
            LoginWithPlayFabRequest request = new LoginWithPlayFabRequest
            {
                TitleId = titleId,
                Username = username,
                Password = password
            };
            PlayFabClientAPI.LoginWithPlayFab(request,
                (LoginResult result) =>
                {
                    playFabId = result.PlayFabId;
                    onSuccess();
                },
                (PlayFabError error) => {
                    onFailure(error, FullErrorMessage(error));
                });
        }

        /// <summary>
        /// CreateAccount is false here, so a token with no matching account fails instead of
        /// silently creating a new one. This differs from SignUpWithFacebook.
        /// </summary>
        private void BasicSignInWithFacebook(string accessToken, Action onSuccess, Action<PlayFabError, string> onFailure)
        {
            LoginWithFacebookRequest request = new LoginWithFacebookRequest
            {
                TitleId = titleId,
                AccessToken = accessToken,
                CreateAccount = false
            };
            PlayFabClientAPI.LoginWithFacebook(request,
                (LoginResult result) =>
                {
                    playFabId = result.PlayFabId;
                    onSuccess();
                },
                (PlayFabError error) =>
                {
                    onFailure(error, FullErrorMessage(error));
                });
        }

        /// <summary>
        /// Runs three steps in a chain: Facebook login, then a combined read of user data and
        /// account info, then player statistics. A failure at any step goes to onFailure and stops
        /// the chain. The credential fields are committed only after all three steps succeed;
        /// playFabId is the exception, since the login step already sets it.
        /// </summary>
        public override void SignInWithFacebook(string accessToken, Action<Dictionary<string, string>, Dictionary<string, int>, UserAccountInfo> onSuccess, Action<PlayFabError, string> onFailure)
        {
            BasicSignInWithFacebook(accessToken,
                () =>
                {
                    GetUserAccountAndUserData(
                        (userData, accountInfo) =>
                        {
                            GetPlayerStatistics(
                                (statistics) =>
                                {
                                    accountType = "facebook";
                                    // Taken from the account info rather than a parameter, because
                                    // a Facebook login supplies no username of its own.
                                    username = accountInfo.Username;
                                    facebookAccessToken = accessToken;
                                    onSuccess(userData, statistics, accountInfo);
                                }, onFailure
                            );
                        }, onFailure
                    );
                }, onFailure
            );
        }

        /// <summary>
        /// Registers with both username and email required, and uses the username as the title
        /// display name. On success it stores all credentials so later calls can re-authenticate
        /// without another prompt.
        /// </summary>
        public override void SignUp(string emailAddress, string username, string password, Action onSuccess, Action<PlayFabError, string> onFailure)
        {
            RegisterPlayFabUserRequest request = new RegisterPlayFabUserRequest
            {
                TitleId = titleId,
                Username = username,
                Email = emailAddress,
                Password = password,
                RequireBothUsernameAndEmail = true,
                DisplayName = username
            };
            PlayFabClientAPI.RegisterPlayFabUser(request,
                (RegisterPlayFabUserResult result) =>
                {
                    playFabId = result.PlayFabId;
                    this.username = result.Username;
                    this.password = password;
                    accountType = "email";
                    onSuccess();
                },
                (PlayFabError error) =>
                {
                    onFailure(error, FullErrorMessage(error));
                });
        }

        /// <summary>
        /// Reads the current player's user data and flattens each record down to its string value.
        /// A response without Data yields an empty dictionary rather than null.
        /// </summary>
        public override void GetUserData(Action<Dictionary<string, string>> onSuccess, Action<PlayFabError, string> onFailure, bool hasExpired = false)
        {
            EnsureLoggedInAndDo(
                () =>
                {
                    GetUserDataRequest request = new GetUserDataRequest()
                    {
                        PlayFabId = playFabId,
                        Keys = null
                    };
                    PlayFabClientAPI.GetUserData(request,
                        (GetUserDataResult result) =>
                        {
                            Dictionary<string, string> userData = new Dictionary<string, string>();
                            if (result.Data != null)
                            {
                                foreach (var item in result.Data)
                                {
                                    // Keeps only the stored value and drops the other fields of
                                    // the record.
                                    userData[item.Key] = item.Value.Value;
                                }
                            }
							onSuccess(userData);
                        },
                        (PlayFabError error) =>
                        {
                            RetryOrFail(error, hasExpired, 
                                () =>
                                    GetUserData(onSuccess, onFailure, true),
                                () =>
                                    onFailure(error, FullErrorMessage(error)));
                        }
                    );
                }, 
                onFailure);
        }

        /// <summary>
        /// Returns every statistic of the current player as name to value. If two entries share a
        /// name, the later one wins because the indexer overwrites.
        /// </summary>
        public override void GetPlayerStatistics(Action<Dictionary<string, int>> onSuccess, Action<PlayFabError, string> onFailure, bool hasExpired = false)
        {
            EnsureLoggedInAndDo(
                () =>
                {
                    GetPlayerStatisticsRequest request = new GetPlayerStatisticsRequest();

                    PlayFabClientAPI.GetPlayerStatistics(request,
                        (GetPlayerStatisticsResult result) =>
                        {
                            Dictionary<string, int> statistics = new Dictionary<string, int>();
                            foreach (var statistic in result.Statistics)
                            {
                                statistics[statistic.StatisticName] = statistic.Value;
                            }

                            onSuccess(statistics);
                        },
                        (PlayFabError error) =>
                        {
                            RetryOrFail(error, hasExpired,
                                () =>
                                    GetPlayerStatistics(onSuccess, onFailure, true),
                                () =>
                                    onFailure(error, FullErrorMessage(error)));
                        }
                    );
                }, 
                onFailure);
        }

        /// <summary>
        /// Sends the dictionary unchanged as the update request's Data. The retry resends the same
        /// dictionary instance.
        /// </summary>
        public override void UpdateUserData(Dictionary<string, string> data, Action onSuccess, Action<PlayFabError, string> onFailure, bool hasExpired = false)
        {
            EnsureLoggedInAndDo(
                () =>
                {
                    UpdateUserDataRequest request = new UpdateUserDataRequest
                    {
                        Data = data
                    };

                    PlayFabClientAPI.UpdateUserData(request,
                        (UpdateUserDataResult result) =>
                        {
                            onSuccess();
                        },
                        (PlayFabError error) =>
                        {
                            RetryOrFail(error, hasExpired, 
                                () =>
                                    UpdateUserData(data, onSuccess, onFailure, true),
                                () =>
                                    onFailure(error, FullErrorMessage(error)));
                        }
                    );
                }, 
                onFailure);
        }

        /// <summary>
        /// Builds one StatisticUpdate per dictionary entry. Example: {"score": 40, "level": 3}
        /// becomes two updates, score = 40 and level = 3. Conversion happens inside the logged-in
        /// action, so a retry rebuilds the list from the same input.
        /// </summary>
        public override void UpdatePlayerStatistics(Dictionary<string, int> data, Action onSuccess, Action<PlayFabError, string> onFailure, bool hasExpired = false)
        {
            EnsureLoggedInAndDo(
                () =>
                {
                    List<StatisticUpdate> statistics = new List<StatisticUpdate>();
                    foreach (KeyValuePair<string, int> item in data)
                    {
                        StatisticUpdate statistic = new StatisticUpdate();
                        statistic.StatisticName = item.Key;
                        statistic.Value = item.Value;
                        statistics.Add(statistic);
                    }
                    UpdatePlayerStatisticsRequest request = new UpdatePlayerStatisticsRequest
                    {
                        Statistics = statistics
                    };
                    PlayFabClientAPI.UpdatePlayerStatistics(request,
                        (UpdatePlayerStatisticsResult result) =>
                        {
                            onSuccess();
                        },
                        (PlayFabError error) =>
                        {
                            RetryOrFail(error, hasExpired,
                                () =>
                                    UpdatePlayerStatistics(data, onSuccess, onFailure, true),
                                () =>
                                    onFailure(error, FullErrorMessage(error)));
                        }
                    );
                }, 
                onFailure);
        }

        /// <summary>
        /// Same three-step shape as SignInWithFacebook, but the middle step reads user data only.
        /// onSuccess therefore receives no account info.
        /// </summary>
        public override void SignIn(string username, string password, Action<Dictionary<string, string>, Dictionary<string, int>> onSuccess, Action<PlayFabError, string> onFailure)
        {
            BasicSignIn(username, password,
                () =>
                {
                    // Set right after the login succeeds, before the data reads. The reads that
                    // follow can then re-authenticate with this username; accountType and password
                    // are written only after both reads succeed.
                    this.username = username;
                    GetUserData(
                        (userData) =>
                        {
                            GetPlayerStatistics(
                                (statistics) =>
                                {
                                    accountType = "email";
                                    this.username = username;
                                    this.password = password;
                                    onSuccess(userData, statistics);
                                }, onFailure
                            );
                        }, onFailure
                    );
                }, onFailure
            );
        }

        /// <summary>
        /// Clears only the in-memory fields. Persisted state stays until DeleteSavedState is
        /// called.
        /// </summary>
        public override void SignOut()
        {
            ClearState();
        }

        public override string PlayFabId()
        {
            return playFabId;
        }

        public override string Username()
		{
			return username;
		}

        /// <summary>
        /// Needs no session, so it skips EnsureLoggedInAndDo and retry. Any error goes straight to
        /// onFailure.
        /// </summary>
        public override void SendAccountRecoveryEmail(string email, Action onSuccess, Action<PlayFabError, string> onFailure)
        {
            SendAccountRecoveryEmailRequest request = new SendAccountRecoveryEmailRequest
            {
                Email = email,
                TitleId = titleId
            };
            PlayFabClientAPI.SendAccountRecoveryEmail(request,
                (SendAccountRecoveryEmailResult result) =>
                {
                    onSuccess();
                },
                (PlayFabError error) =>
                {
                    onFailure(error, FullErrorMessage(error));
                });
        }

        /// <summary>
        /// Overload for loosely typed values. Each non-null value becomes a string through
        /// Convert.ToString, which formats with the current culture; a null value stays null.
        /// Example: {"coins": 5, "tutorial": true} is sent as {"coins": "5", "tutorial": "True"}. A
        /// retry passes the original object dictionary, so the conversion runs again.
        /// </summary>
        public override void UpdateUserData(Dictionary<string, object> data, Action onSuccess, Action<PlayFabError, string> onFailure, bool hasExpired = false)
        {          
            EnsureLoggedInAndDo(
                () =>
                {
                    Dictionary<string, string> dataToUpdate = new Dictionary<string, string>();
                    foreach (string key in data.Keys)
                    {
                        dataToUpdate[key] = data[key] == null ? null : Convert.ToString(data[key]);
                    }
                    UpdateUserDataRequest request = new UpdateUserDataRequest
                    {
                        Data = dataToUpdate
                    };

                    PlayFabClientAPI.UpdateUserData(request,
                        (UpdateUserDataResult result) =>
                        {
                            onSuccess();
                        },
                        (PlayFabError error) =>
                        {
                            RetryOrFail(error, hasExpired, 
                                () =>
                                    UpdateUserData(data, onSuccess, onFailure, true),
                                () =>
                                    onFailure(error, FullErrorMessage(error)));
                        }
                    );
                }, 
                onFailure);
        }

        /// <summary>
        /// Resets all five credential fields. After this, EnsureLoggedInAndDo never
        /// re-authenticates, because playFabId is null.
        /// </summary>
        private void ClearState()
        {
            playFabId = null;
            accountType = null;
            username = null;
            password = null;
            facebookAccessToken = null;
        }

        /// <summary>
        /// Fetches account info and user data in a single GetPlayerCombinedInfo request. Every
        /// other combined-info section is explicitly switched off to keep the response to those two
        /// parts.
        /// </summary>
        public override void GetUserAccountAndUserData(Action<Dictionary<string, string>, UserAccountInfo> onSuccess, Action<PlayFabError, string> onFailure, bool hasExpired = false)
        {
            EnsureLoggedInAndDo(
                () =>
                {
                    GetPlayerCombinedInfoRequestParams requestParams = new GetPlayerCombinedInfoRequestParams();
                    requestParams.GetUserAccountInfo = true;
                    requestParams.GetUserInventory = false;
                    requestParams.GetUserVirtualCurrency = false;
                    requestParams.GetUserData = true;
                    requestParams.GetUserReadOnlyData = false;
                    requestParams.GetCharacterInventories = false;
                    requestParams.GetCharacterList = false;
                    requestParams.GetTitleData = false;
                    requestParams.GetPlayerStatistics = false;

                    GetPlayerCombinedInfoRequest request = new GetPlayerCombinedInfoRequest
                    {
                        PlayFabId = playFabId,
                        InfoRequestParameters = requestParams
                    };
                    PlayFabClientAPI.GetPlayerCombinedInfo(request,
                        (GetPlayerCombinedInfoResult result) =>
                        {
                            Dictionary<string, string> userData = new Dictionary<string, string>();
                            // User data is flattened to strings as in GetUserData. The dictionary
                            // is empty when the payload or its UserData is missing.
                            if (result.InfoResultPayload != null && result.InfoResultPayload.UserData != null)
                            {
                                foreach (var item in result.InfoResultPayload.UserData)
                                {
                                    userData[item.Key] = item.Value.Value;
                                }
                            }
                            onSuccess(userData, result.InfoResultPayload.AccountInfo);
                        },
                        (PlayFabError error) =>
                        {
                            RetryOrFail(error, hasExpired,
                                () =>
                                    GetUserAccountAndUserData(onSuccess, onFailure, true),
                                () =>
                                    onFailure(error, FullErrorMessage(error)));
                        }
                    );
                }, 
                onFailure);
        }

        /// <summary>
        /// Errors from this call go directly to onFailure. It does not use the re-authentication
        /// retry that the other session-bound calls use.
        /// </summary>
        public override void GetAccountInfo(Action<UserAccountInfo> onSuccess, Action<PlayFabError, string> onFailure, bool hasExpired = false)
        {
            EnsureLoggedInAndDo(
                () =>
                {
                    GetAccountInfoRequest request = new GetAccountInfoRequest
                    {
                        PlayFabId = playFabId
                    };
                    PlayFabClientAPI.GetAccountInfo(request,
                        (GetAccountInfoResult result) =>
                        {
                            onSuccess(result.AccountInfo);
                        },
                        (PlayFabError error) =>
                        {
                            onFailure(error, FullErrorMessage(error));
                        }
                    );
                }, 
                onFailure);
        }

        /// <summary>
        /// Uses PlayFab's friend leaderboard, so the ranking covers the player and their PlayFab
        /// friends only, with Steam and Facebook friends excluded. A null leaderboard in the
        /// response becomes an empty list.
        /// </summary>
        public override void GetLeaderboard(string name, int startPosition, int maxResultCount, Action<List<PlayerLeaderboardEntry>> onSuccess, Action<PlayFabError, string> onFailure, bool hasExpired = false)
        {
            EnsureLoggedInAndDo(
                () =>
                {
                    GetFriendLeaderboardRequest request = new GetFriendLeaderboardRequest()
                    {
                        StatisticName = name,
                        StartPosition = startPosition,
                        MaxResultsCount = maxResultCount,
                        IncludeSteamFriends = false,
                        IncludeFacebookFriends = false,
                    };
                    PlayFabClientAPI.GetFriendLeaderboard(request,
                        (GetLeaderboardResult result) =>
                        {
                            List<PlayerLeaderboardEntry> leaderboard = new List<PlayerLeaderboardEntry>();
                            if (result.Leaderboard != null)
                            {
                                leaderboard = result.Leaderboard;
                            }
                            onSuccess(leaderboard);
                        },
                        (PlayFabError error) =>
                        {
                            RetryOrFail(error, hasExpired,
                                () =>
                                    GetLeaderboard(name, startPosition, maxResultCount, onSuccess, onFailure, true),
                                () =>
                                    onFailure(error, FullErrorMessage(error)));
                        }
                    );
                }, 
                onFailure);
        }

        /// <summary>
        /// Looks up another account by username and email through GetAccountInfo. The account info
        /// is returned as PlayFab sends it.
        /// </summary>
        public override void FindUser(string username, string email, Action<UserAccountInfo> onSuccess, Action<PlayFabError, string> onFailure, bool hasExpired = false)
        {            
            EnsureLoggedInAndDo(
                () =>
                {
                    GetAccountInfoRequest request = new GetAccountInfoRequest()
                    {
                        Username = username, Email = email,
                    };
                    PlayFabClientAPI.GetAccountInfo(request,
                        (GetAccountInfoResult result) =>
                        {
                            onSuccess(result.AccountInfo);
                        },
                        (PlayFabError error) =>
                        {
                            RetryOrFail(error, hasExpired,
                                () =>
                                    FindUser(username, email, onSuccess, onFailure, true),
                                () =>
                                    onFailure(error, FullErrorMessage(error)));
                        }
                    );
                }, 
                onFailure);
        }

        /// <summary>
        /// The playFabId parameter shadows the field of the same name. The request carries the
        /// friend's id, and the signed-in player's stored id is left untouched.
        /// </summary>
        public override void AddFriend(string playFabId, Action onSuccess, Action<PlayFabError, string> onFailure, bool hasExpired = false)
        {
            EnsureLoggedInAndDo(
                () =>
                {
                    AddFriendRequest request = new AddFriendRequest()
                    {
                        FriendPlayFabId = playFabId
                    };
                    PlayFabClientAPI.AddFriend(request,
                        (AddFriendResult result) =>
                        {
                            onSuccess();
                        },
                        (PlayFabError error) =>
                        {
                            RetryOrFail(error, hasExpired,
                                () =>
                                    AddFriend(playFabId, onSuccess, onFailure, true),
                                () =>
                                    onFailure(error, FullErrorMessage(error)));
                        }
                    );
                }, 
                onFailure);
        }

        public override void RemoveFriend(string playFabId, Action onSuccess, Action<PlayFabError, string> onFailure, bool hasExpired = false)
        {            
            EnsureLoggedInAndDo(
                () =>
                {
                    RemoveFriendRequest request = new RemoveFriendRequest()
                    {
                        FriendPlayFabId = playFabId
                    };
                    PlayFabClientAPI.RemoveFriend(request,
                        (RemoveFriendResult result) =>
                        {
                            onSuccess();
                        },
                        (PlayFabError error) =>
                        {
                            RetryOrFail(error, hasExpired,
                                () =>
                                    RemoveFriend(playFabId, onSuccess, onFailure, true),
                                () =>
                                    onFailure(error, FullErrorMessage(error)));
                        }
                    );
                }, 
                onFailure);
        }

        /// <summary>
        /// Lists PlayFab friends only. result.Friends is passed through without copying or
        /// filtering.
        /// </summary>
        public override void GetPlayFabFriends(Action<List<FriendInfo>> onSuccess, Action<PlayFabError, string> onFailure, bool hasExpired = false)
        {
            EnsureLoggedInAndDo(
                () =>
                {
                    GetFriendsListRequest request = new GetFriendsListRequest()
                    {
                        IncludeSteamFriends = false,
                        IncludeFacebookFriends = false
                    };
                    PlayFabClientAPI.GetFriendsList(request,
                        (GetFriendsListResult result) =>
                        {
                            onSuccess(result.Friends);
                        },
                        (PlayFabError error) =>
                        {
                            RetryOrFail(error, hasExpired,
                                () =>
                                    GetPlayFabFriends(onSuccess, onFailure, true),
                                () =>
                                    onFailure(error, FullErrorMessage(error)));
                        }
                    );
                }, 
                onFailure);
        }

        /// <summary>
        /// Asks PlayFab to include Facebook friends. It then keeps only entries that have
        /// FacebookInfo with a non-empty FacebookId, so PlayFab-only friends are dropped.
        /// </summary>
        public override void GetFacebookFriends(Action<List<FriendInfo>> onSuccess, Action<PlayFabError, string> onFailure, bool hasExpired = false)
        {
            EnsureLoggedInAndDo(
                () =>
                {
                    GetFriendsListRequest request = new GetFriendsListRequest()
                    {
                        IncludeSteamFriends = false,
                        IncludeFacebookFriends = true
                    };
                    PlayFabClientAPI.GetFriendsList(request,
                        (GetFriendsListResult result) =>
                        {
                            List<FriendInfo> facebookFriends = new List<FriendInfo>();
                            foreach (var friend in result.Friends)
                            {
                                if (friend.FacebookInfo != null && !string.IsNullOrEmpty(friend.FacebookInfo.FacebookId))
                                {
                                    facebookFriends.Add(friend);
                                }
                            }
                            onSuccess(facebookFriends);
                        },
                        (PlayFabError error) =>
                        {
                            RetryOrFail(error, hasExpired,
                                () =>
                                    GetFacebookFriends(onSuccess, onFailure, true),
                                () =>
                                    onFailure(error, FullErrorMessage(error)));
                        }
                    );
                }, 
                onFailure);
        }

        /// <summary>
        /// ForceLink is true, and an AccountAlreadyLinked error is reported as success. Linking
        /// therefore succeeds whenever the token ends up attached. Other errors go straight to
        /// onFailure without re-authentication.
        /// </summary>
        public override void LinkFacebookAccount(string accessToken, Action onSuccess, Action<PlayFabError, string> onFailure, bool hasExpired = false)
        {
            EnsureLoggedInAndDo(
                () =>
                {
                    LinkFacebookAccountRequest request = new LinkFacebookAccountRequest()
                    {
                        AccessToken = accessToken,
                        ForceLink = true
                    };
                    PlayFabClientAPI.LinkFacebookAccount(request,
                        (LinkFacebookAccountResult result) =>
                        {
                            onSuccess();
                        },
                        (PlayFabError error) =>
                        {
                            if (error.Error == PlayFabErrorCode.AccountAlreadyLinked)
                            {
                                onSuccess();
                            }
                            else
                            {
                                onFailure(error, FullErrorMessage(error));
                            }
                        }
                    );
                }, 
                onFailure);
        }

        /// <summary>
        /// Changes the title-specific display name, which SignUp initially set to the username.
        /// </summary>
        public override void UpdateUserTitleDisplayName(string name, Action onSuccess, Action<PlayFabError, string> onFailure, bool hasExpired = false)
        {            
            EnsureLoggedInAndDo(
                () =>
                {
                    UpdateUserTitleDisplayNameRequest request = new UpdateUserTitleDisplayNameRequest()
                    {
                        DisplayName = name
                    };

                    PlayFabClientAPI.UpdateUserTitleDisplayName(request,
                        (UpdateUserTitleDisplayNameResult result) =>
                        {
                            onSuccess();
                        },
                        (PlayFabError error) =>
                        {
                            RetryOrFail(error, hasExpired, 
                                () =>
                                    UpdateUserTitleDisplayName(name, onSuccess, onFailure, true),
                                () =>
                                    onFailure(error, FullErrorMessage(error)));
                        }
                    );
                }, 
                onFailure);
        }

        /// <summary>
        /// Turns a PlayFab error code into text meant for display. Codes without a case fall back
        /// to the generic "Request failed" message.
        /// </summary>
        private string FullErrorMessage(PlayFabError error)
        {
            switch (error.Error)
            {
                case PlayFabErrorCode.ServiceUnavailable: return "Connection unavailable.\n\nPlease check your Internet connection and try again later.";
                // Joins every validation message from ErrorDetails, in dictionary enumeration
                // order, separated by a blank line. Example: {"Username": ["too short"],
                // "Password": ["too weak"]} becomes "too short\n\ntoo weak".
                case PlayFabErrorCode.InvalidParams:
                    {
                        string message = string.Empty;

                        if (error.ErrorDetails != null)
                        {
                            foreach (string key in error.ErrorDetails.Keys)
                            {
                                foreach (string value in error.ErrorDetails[key])
                                {
                                    message += string.IsNullOrEmpty(message) ? value : "\n\n" + value;
                                }
                            }
                        }
                        else
                        {
                            message = "Request failed. Please try again later."; 
                        }

                        return message;
                    }
                case PlayFabErrorCode.AccountNotFound: return "User not found.";
                case PlayFabErrorCode.AccountBanned: return "Account has been banned.";
                case PlayFabErrorCode.InvalidUsernameOrPassword: return "Invalid username\nor password.";
                case PlayFabErrorCode.InvalidEmailAddress: return "Invalid email address.";
                case PlayFabErrorCode.EmailAddressNotAvailable: return "Email address\nis not available.";
                case PlayFabErrorCode.InvalidUsername: return "Invalid username.";
                case PlayFabErrorCode.InvalidPassword: return "Invalid password.";
                // Both codes mean the requested name is taken, so they share one message.
                case PlayFabErrorCode.UsernameNotAvailable:
                case PlayFabErrorCode.NameNotAvailable:
                    return "Username is not available.";
                default: return "Request failed. Please try again later.";
            }
        }

        /// <summary>
        /// Runs a cloud script function instead of a plain data update. The anonymous object { data
        /// } gives the script a single parameter whose "data" property holds the dictionary.
        /// FunctionResult is cast with "as", so a result that is not a JsonObject reaches onSuccess
        /// as null.
        /// </summary>
        public override void UpdateUserDataWithCommands(Dictionary<string, object> data, Action<JsonObject> onSuccess, Action<PlayFabError, string> onFailure, bool hasExpired = false)
        {
            EnsureLoggedInAndDo(() =>
            {
                var request = new ExecuteCloudScriptRequest()
                {
                    FunctionName = "updateUserDataWithCommandsSinceV101", 
                    FunctionParameter = new { data },
                    GeneratePlayStreamEvent = true,
                };

                PlayFabClientAPI.ExecuteCloudScript(request, 
                    (ExecuteCloudScriptResult result) =>
                    {
                        onSuccess(result.FunctionResult as JsonObject);
                    },
                    (PlayFabError error) =>
                    {
                        RetryOrFail(error, hasExpired, 
                            () =>
                                UpdateUserDataWithCommands(data, onSuccess, onFailure, true),
                            () =>
                                onFailure(error, FullErrorMessage(error)));
                    });
            }, 
            onFailure);
        }

        /// <summary>
        /// Runs the "getNews" cloud script with the device's current UTC offset in minutes.
        /// Example: a device at UTC+2 sends offset 120, and one at UTC−5 sends −300. The result is
        /// handed over as a JsonObject, or null if it is some other type.
        /// </summary>
        public override void GetNews(Action<JsonObject> onSuccess, Action<PlayFabError, string> onFailure, bool hasExpired = false)
        {
            EnsureLoggedInAndDo(() =>
                {
                    var request = new ExecuteCloudScriptRequest()
                    {
                        FunctionName = "getNews", 
                        FunctionParameter = new
                        {
                            offset = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).TotalMinutes
                        },
                        GeneratePlayStreamEvent = true,
                    };

                    PlayFabClientAPI.ExecuteCloudScript(request, 
                        (ExecuteCloudScriptResult result) =>
                        {
                            onSuccess(result.FunctionResult as JsonObject);
                        },
                        (PlayFabError error) =>
                        {
                            RetryOrFail(error, hasExpired, 
                                () =>
                                    GetNews(onSuccess, onFailure, true),
                                () =>
                                    onFailure(error, FullErrorMessage(error)));
                        });
            }, 
            onFailure);
        }

        /// <summary>
        /// Serializes all five credential fields, nulls included, into one MiniJSON string under
        /// persistenceKey. Save then flushes it.
        /// </summary>
        public override void SaveState()
        {
            Dictionary<string, object> offlineData = new Dictionary<string, object>();
            offlineData["playFabId"] = playFabId;
            offlineData["accountType"] = accountType;
            offlineData["username"] = username;
            offlineData["password"] = password;
            offlineData["facebookAccessToken"] = facebookAccessToken;
            SecurePlayerPrefs.SetString(persistenceKey, Json.Serialize(offlineData));
            SecurePlayerPrefs.Save();
        }

        /// <summary>
        /// Removes the persisted credentials and flushes. The in-memory fields are not changed.
        /// </summary>
        public override void DeleteSavedState()
        {
            SecurePlayerPrefs.DeleteKey(persistenceKey);
            SecurePlayerPrefs.Save();
        }

        /// <summary>
        /// Expects a value previously written by SaveState. Convert.ToString turns each null saved
        /// by SaveState into an empty string. For example, an empty playFabId then makes
        /// EnsureLoggedInAndDo skip re-authentication, and an empty accountType sends Authenticate
        /// down the username path.
        /// </summary>
        public override void LoadState()
        {
            string serializedString = SecurePlayerPrefs.GetString(persistenceKey, string.Empty);
            Dictionary<string, object> offlineData = Json.Deserialize(serializedString) as Dictionary<string, object>;
            playFabId = Convert.ToString(offlineData["playFabId"]);
            accountType = Convert.ToString(offlineData["accountType"]);
            username = Convert.ToString(offlineData["username"]);
            password = Convert.ToString(offlineData["password"]);
            facebookAccessToken = Convert.ToString(offlineData["facebookAccessToken"]);
        }

        /// <summary>
        /// Re-authenticates before running onLoggedIn only when the SDK reports no client session
        /// and a playFabId is known. In every other case it runs onLoggedIn immediately. If
        /// re-authentication fails, onLoggedIn is not called and the error goes to onFailure.
        /// </summary>
        private void EnsureLoggedInAndDo(Action onLoggedIn, Action<PlayFabError, string> onFailure)
        {
            if (!PlayFabClientAPI.IsClientLoggedIn() && !string.IsNullOrEmpty(playFabId))
            {
                Authenticate(onLoggedIn, onFailure);
            }
            else
            {
                onLoggedIn();
            }
        }

        /// <summary>
        /// Nested generic type holding a typed success callback, a failure callback and a
        /// cancellation flag that starts false.
        /// </summary>
        public class Request<T>
        {
            private Action<T> onSuccess;
            private Action<PlayFabError, string> onFailure;
            
            private bool wasCanceled = false;
        }
    }
}
