/*
 * Manages the player's account session: guest play, email and password sign-up and sign-in,
 * Facebook sign-up and sign-in, offline sign-in from stored credentials, and sign-out, all through
 * the current remote data provider. An online sign-in runs in this order: the provider call, then
 * SignedInToPlayFab to mark the session and notify persistence, settings and news, then
 * credentials written to SecurePlayerPrefs and component state saved, then
 * WaitForPendingRequestsAnd, which holds the success event until background fetches finish or time
 * out. Facebook accounts with no username stop at the mustCompleteProfile event, and
 * ProfileCompleted finishes them. The persisted signed-in flag and account type let
 * SignInWithStoredAccount retry later and fall back to offline sign-in.
 */
using System.Collections.Generic;
using System;
using System.Collections;
using UnityEngine;
using Core;
using PlayFab;
using PlayFab.ClientModels;
using Facebook.Unity;
using PixelCrushers;
using SecPlayerPrefs;
using VoxelBusters.NativePlugins;

namespace Models
{
	/// <summary>
	/// One shared instance, reached through Singleton&lt;User&gt;.Instance or the static Data
	/// property, owns both the session flags and the persisted sign-in keys.
	/// </summary>
	public class User : Singleton<User>
	{
		/// <summary>
		/// Keys for credentials and session flags kept in SecurePlayerPrefs; SignOut deletes or
		/// resets each of them.
		/// </summary>
		private const string isSignedInKey = "is-signed-in";
		private const string isPlayingAsGuestKey = "is-playing-as-guest";
		private const string storedAccountTypeKey = "stored-account-type";
		private const string storedUserNameKey = "stored-user-name";
		private const string storedPasswordKey = "stored-password";
		private const string storedFacebookTokenKey = "stored-facebook-token";
		/// <summary>
		/// Profile values kept through PersistenceManager rather than SecurePlayerPrefs, so SignOut
		/// does not delete them; ClearLocalData wipes them with DeleteAll.
		/// </summary>
		private const string fullNameKey = "full-name";
		private const string facebookEmailKey = "facebook-email";
		private const string facebookGenderKey = "facebook-gender";
		private const string facebookAgeRangeKey = "facebook-age-range";
		/// <summary>
		/// These two values are written under storedAccountTypeKey and matched by the switch in
		/// SignInWithStoredAccount; any other stored value makes that method throw.
		/// </summary>
		private const string accountTypeEmail = "email";
		private const string accountTypeFacebook = "facebook";
		/// <summary>
		/// Seconds WaitForPendingRequests waits for background work before running its callback
		/// anyway.
		/// </summary>
		private const float pendingRequestsTimeOut = 15.0f;

		/// <summary>
		/// Holds for this session only; HasSignInInformation reads the persisted counterpart, which
		/// survives restarts.
		/// </summary>
		private bool isSignedIn = false;
		private bool isSignedInToFacebook = false;
		/// <summary>
		/// Set by CountLogin after any successful sign-in or guest start; cleared by
		/// RemoveJustLoggedInFlag or SignOut.
		/// </summary>
		private bool justLoggedIn = false;
		/// <summary>
		/// Makes guest logins count once per session even if PlayAsGuest is called repeatedly.
		/// </summary>
		private bool signedInAsGuestThisSession = false;
		/// <summary>
		/// Created on first use by GetData; CountLogin and CanPlayDailyChallenge read this field
		/// directly.
		/// </summary>
		private UserData data = null;

		// Events
		public event SignUpSucceeded signUpSucceeded;
		public event SignUpFailed signUpFailed;
		public event SignInSucceeded signInSucceeded;
		public event SignInFailed signInFailed;
		public event MustCompleteProfile mustCompleteProfile;
		public event SignedInAsGuest signedInAsGuest;

		// Types
		public delegate void SignedInAsGuest();
		public delegate void SignUpSucceeded();
		public delegate void SignUpFailed(PlayFabError error, string message);
		public delegate void SignInSucceeded();
		public delegate void SignInFailed(PlayFabError error, string message);
		public delegate void MustCompleteProfile();

		public static UserData Data
		{
			get
			{
				return Singleton<User>.Instance.GetData();
			}
		}

		/// <summary>
		/// Lazily creates the UserData instance so every caller of Data shares the same object.
		/// </summary>
		public UserData GetData()
		{
			if (data == null)
			{
				data = new UserData();
			}
			return data;
		}

		/// <summary>
		/// The prefs wipe runs first so that nothing later reads stale values when the debug toggle
		/// is on. Facebook setup, game services authentication and the bonus data fetch all start
		/// here without waiting; the fetch keeps HasPendingRequests true until it finishes.
		/// </summary>
		public void Awake()
		{
			if (Singleton<DebugToggles>.Instance.deletePlayerPrefsAtStartup)
			{
				PlayerPrefs.DeleteAll();
				PlayerPrefs.Save();
			}

			// Facebook
			FB.Init(() =>
				{
					if (FB.IsInitialized)
					{
						FB.ActivateApp();
					}
				},
				(bool isGameShown) =>
				{
					// When the Facebook SDK hides the game for its own UI, time scale 0 pauses
					// gameplay; it resumes at 1 when the game is shown again.
					Time.timeScale = isGameShown ? 1 : 0;
				}
			);

			// Game Center
			NPBinding.GameServices.LocalUser.Authenticate((success, error) =>
				{
					if (!success)
					{
						// A failed game services authentication is only logged;
						// IsConnectedToGameServices reports the result.
						D.Log("Game Services authenticate error: " + error);
					}
				});

			// Get monetization data
			Singleton<DailyChallengeBonusData>.Instance.Fetch();
		}

		// Sign up public functions

		public void SignUpWithFacebook()
		{
			if (FB.IsInitialized)
			{
				Singleton<Popup>.Instance.Processing();
				// The profile fetch runs whatever the login result was, and
				// FacebookAuthenticationCallbackForSignUp then decides whether to continue.
				FB.LogInWithReadPermissions(FacebookPermissions(), result =>
					{
						TapjoyUnity.Tapjoy.TrackEvent("facebook-signup-started", 0L);
						FetchFacebookProfile((profile) =>
							{
								FacebookAuthenticationCallbackForSignUp(result, profile);
							}
						);
					}
				);
			}
			else
			{
				TapjoyUnity.Tapjoy.TrackEvent("facebook-signup-started", 0L);

				Singleton<Popup>.Instance.Alert(Popup.Type.Alert1, "ERROR", "Can't sign up with Facebook\nright now.\n\nPlease try again later.");
			}
		}

		private List<string> FacebookPermissions()
		{
			List<string> permissions = new List<string>();
			permissions.Add("public_profile");
			permissions.Add("email");
			permissions.Add("user_friends");
			return permissions;
		}

		private void FetchFacebookProfile(Action<IDictionary<string, object>> callback)
		{
			// Requests only email, gender and age range. A missing ResultDictionary becomes an
			// empty dictionary, so StoreFacebookUserProfile finds no keys instead of failing on
			// null.
			FB.API("/me?fields=email,gender,age_range", HttpMethod.GET, result => callback.Invoke(result.ResultDictionary ?? new Dictionary<string, object>()), new Dictionary<string,string>());
		}

		// Sign in public functions

		public void SignInWithFacebook()
		{
			if (FB.IsInitialized)
			{
				Singleton<Popup>.Instance.Processing();
				FB.LogInWithReadPermissions(FacebookPermissions(), FacebookAuthenticationCallbackForSignIn);
			}
			else
			{
				Singleton<Popup>.Instance.Alert(Popup.Type.Alert1, "ERROR", "Can't sign in with Facebook\nright now.\n\nPlease try again later.");
			}
		}

		/// <summary>
		/// The processing popup is shown only if none is up yet, because the Facebook flow may
		/// already show one. A successful provider sign-up does not mark the session signed in; it
		/// stores the token and profile and raises mustCompleteProfile so the player picks a
		/// username.
		/// </summary>
		public void SignUpWithFacebookAccessToken(string accessToken, IDictionary<string, object> profile)
		{
			if (!Singleton<Popup>.Instance.IsShowing())
			{
				Singleton<Popup>.Instance.Processing();
			}
			Singleton<RemoteDataProviders>.Instance.Current.SignUpWithFacebook(accessToken, () =>
				{
					WaitForPendingRequestsAnd(() =>
						{
							StoreFacebookSignInInformation(accessToken);
							StoreFacebookUserProfile(profile);
							mustCompleteProfile();
						}
					);
				},
				(error, message) =>
				{
					Singleton<Popup>.Instance.Hide();
					signUpFailed(error, message);
				}
			);
		}
		/// <summary>
		/// Finishes a Facebook sign-up by setting the chosen name as display name and then
		/// attaching that username with a random 30-character address and password. Only after both
		/// calls succeed is the session marked signed in, guest data moved over and state saved. It
		/// raises no success event; onSuccess handles that. A failure at either step goes straight
		/// to onFailure.
		/// </summary>
		public void ProfileCompleted(string username, System.Action onSuccess, Action<PlayFabError, string> onFailure)
		{
			Singleton<RemoteDataProviders>.Instance.Current.UpdateUserTitleDisplayName(username, () =>
                {
                    Singleton<RemoteDataProviders>.Instance.Current.AddUsernameAndPassword(username, Util.RandomEmailAddress("ag.", "@players.example", 30), Util.RandomPassword(30), () =>
                        {
                            SignedInToPlayFab(new Dictionary<string, string>(), new Dictionary<string, int>());
                            Singleton<PersistenceManager>.Instance.TransferGuestDataToCurrentAccount();
                            StoreInformationInComponents();
                            onSuccess();
                        },
                        onFailure
                    );
                },
                onFailure
            );
		}
		/// <summary>
		/// showPopup and autoSignInOnFail are false and true when called from
		/// SignInWithStoredFacebookAccount, so a silent restart sign-in that fails falls back to
		/// PerformOfflineSignIn if sign-in information was persisted earlier.
		/// </summary>
		public void SignInWithFacebookAccessToken(string accessToken, bool showPopup = true, bool autoSignInOnFail = false)
		{
			if (showPopup && !Singleton<Popup>.Instance.IsShowing())
			{
				Singleton<Popup>.Instance.Processing();
			}
			Singleton<RemoteDataProviders>.Instance.Current.SignInWithFacebook(
				accessToken, 
				(userData, statistics, accountInfo) =>
				{
                    // They haven't filled in a username yet.
                    if (string.IsNullOrEmpty(accountInfo.Username))
                    {
                        // An account with no username gets its token stored but is not marked
                        // signed in here; isSignedIn stays false until ProfileCompleted runs.
                        WaitForPendingRequestsAnd(() =>
                            {
                                StoreFacebookSignInInformation(accessToken);
                                mustCompleteProfile();
                            }
                        );
                    }
                    else
                    {
                        SignedInToPlayFabWithFacebookAccount(accessToken, userData, statistics);
                    }
				},
				(error, message) =>
				{
					Singleton<Popup>.Instance.Hide();
					if (autoSignInOnFail && HasSignInInformation())
					{
						PerformOfflineSignIn();
					}
					else
					{
						CheckErrorAndNotifySignInFailed(error, message);
					}
				}
			);
		}

		// Handling Facebook callbacks

		private void FacebookAuthenticationCallbackForSignUp(ILoginResult result, IDictionary<string, object> profile)
		{
			// A cancelled or failed Facebook login hides the popup, and an alert appears only when
			// the SDK reports an error text, so a plain cancel closes quietly.
			if (!result.Cancelled && FB.IsLoggedIn)
			{
				SignUpWithFacebookAccessToken(AccessToken.CurrentAccessToken.TokenString, profile);
			}
			else
			{
				Singleton<Popup>.Instance.Hide();

				if (!string.IsNullOrEmpty(result.Error))
				{
					Singleton<Popup>.Instance.Alert(Popup.Type.Alert1, "SIGN UP FAILED", result.Error);
				}
			}
		}

		private void FacebookAuthenticationCallbackForSignIn(ILoginResult result)
		{
			if (!result.Cancelled && FB.IsLoggedIn)
			{
				SignInWithFacebookAccessToken(AccessToken.CurrentAccessToken.TokenString);
			}
			else
			{
				Singleton<Popup>.Instance.Hide();

				if (!string.IsNullOrEmpty(result.Error))
				{
					Singleton<Popup>.Instance.Alert(Popup.Type.Alert1, "SIGN IN FAILED", result.Error);
				}
			}
		}

		/// <summary>
		/// Marks the session before storing the token and saving component state, so the saved
		/// state belongs to the account that just signed in.
		/// </summary>
		private void SignedInToPlayFabWithFacebookAccount(string accessToken, Dictionary<string, string> userData, Dictionary<string, int> statistics)
		{
			SignedInToPlayFab(userData, statistics);
			StoreFacebookSignInInformation(accessToken);
			StoreInformationInComponents();

			WaitForPendingRequestsAnd(() =>
				{
					CountLogin();
					signInSucceeded();
				}
			);
		}
		/// <summary>
		/// Both branches clear leaderboards and hide the popup before the callback, so callers get
		/// the same state whether or not a wait was needed.
		/// </summary>
		private void WaitForPendingRequestsAnd(System.Action callback)
		{
			if (HasPendingRequests())
			{
				StartCoroutine(WaitForPendingRequests(callback));
			}
			else
			{
				Singleton<Leaderboards>.Instance.Clear();
				Singleton<Popup>.Instance.Hide();
				callback();
			}
		}
		/// <summary>
		/// Checks once per frame. If work is still pending after the time limit, the loop stops and
		/// the callback runs anyway, so a deep-link manager that never initialises delays sign-in
		/// by about 15 seconds rather than blocking it.
		/// </summary>
		private IEnumerator WaitForPendingRequests(System.Action callback)
		{
			DateTime startTime = DateTime.Now;
			bool timedOut = false;

			while (HasPendingRequests() && !timedOut)
			{
				// The total elapsed time is compared against the 15-second limit.
				if ((DateTime.Now - startTime).TotalSeconds >= pendingRequestsTimeOut)
				{
					timedOut = true;
				}
				else
				{
					yield return null;
				}
			}
			
			Singleton<Leaderboards>.Instance.Clear();
			Singleton<Popup>.Instance.Hide();

			callback();
		}
		/// <summary>
		/// Pending means any of three things: the deep-link manager is not yet initialised, news is
		/// being checked, or the bonus data fetch started in Awake is still running.
		/// </summary>
		private bool HasPendingRequests()
		{
			return
				!Singleton<BranchIoManager>.Instance.IsInitialized() ||
				Singleton<News>.Instance.IsChecking() ||
				Singleton<DailyChallengeBonusData>.Instance.IsFetching();
		}
		private void StoreFacebookSignInInformation(string accessToken)
		{
			SecurePlayerPrefs.SetBool(isSignedInKey, true);
			SecurePlayerPrefs.SetString(storedAccountTypeKey, accountTypeFacebook);
			SecurePlayerPrefs.SetString(storedFacebookTokenKey, accessToken);
		}
		/// <summary>
		/// Each field is stored only if present and non-empty, so missing values leave earlier
		/// stored ones untouched.
		/// </summary>
		private void StoreFacebookUserProfile(IDictionary<string, object> profile)
		{
			if (profile.ContainsKey("email") && (profile["email"] != null) && !string.IsNullOrEmpty(Convert.ToString(profile["email"])))
			{
				Singleton<PersistenceManager>.Instance.SetString(facebookEmailKey, Convert.ToString(profile["email"]));
			}
			if (profile.ContainsKey("gender") && (profile["gender"] != null) && !string.IsNullOrEmpty(Convert.ToString(profile["gender"])))
			{
				Singleton<PersistenceManager>.Instance.SetString(facebookGenderKey, Convert.ToString(profile["gender"]));
			}
			try
			{
				// If age_range is not a dictionary, the as-cast yields null and ParseAgeRange
				// throws on ContainsKey; the catch below absorbs that and nothing is stored.
				if (profile.ContainsKey("age_range") && (profile["age_range"] != null) && !string.IsNullOrEmpty(Convert.ToString(profile["age_range"])) && !string.IsNullOrEmpty(ParseAgeRange(profile["age_range"] as IDictionary<string, object>)))
				{
					Singleton<PersistenceManager>.Instance.SetString(facebookAgeRangeKey, ParseAgeRange(profile["age_range"] as IDictionary<string, object>));
				}
			}
			catch (Exception)
			{
				// There was no age_range, or it didn't parse as a dictionary.
			}
		}
		/// <summary>
		/// Missing bounds become "?". For example, min 21 with no max gives "21-?", and min 18 with
		/// max 20 gives "18-20".
		/// </summary>
		private string ParseAgeRange(IDictionary<string, object> info)
		{
			object min = info.ContainsKey("min") ? info["min"] : "?";
			object max = info.ContainsKey("max") ? info["max"] : "?";
			return min + "-" + max;
		}
		/// <summary>
		/// The full name and the guest-data transfer are saved only after the provider reports
		/// success. The stored username comes from the provider's Username() rather than the
		/// argument.
		/// </summary>
		public void SignUp(string fullName, string emailAddress, string username, string password)
		{
			Singleton<Popup>.Instance.Processing();

			Singleton<RemoteDataProviders>.Instance.Current.SignUp(emailAddress, username, password, 
				() => 
				{
					Singleton<PersistenceManager>.Instance.SetString(fullNameKey, fullName);
					Singleton<PersistenceManager>.Instance.TransferGuestDataToCurrentAccount();
					SignedUpWithUsernameAndPassword(Singleton<RemoteDataProviders>.Instance.Current.Username(), password);
				},
				(error, message) =>
				{
					Singleton<Popup>.Instance.Hide();
					signUpFailed(error, message);
				}
			);
		}
			
		/// <summary>
		/// On failure with autoSignInOnFail set and a persisted signed-in flag, the stored local
		/// state is loaded instead of reporting failure. This lets a restart sign-in proceed
		/// offline.
		/// </summary>
		public void SignIn(string username, string password, bool showPopup = true, bool autoSignInOnFail = false)
		{
			if (showPopup)
			{
				Singleton<Popup>.Instance.Processing();
			}
			Singleton<RemoteDataProviders>.Instance.Current.SignIn(username, password,
				(userData, statistics) =>
				{
					SignedInWithUsernameAndPassword(Singleton<RemoteDataProviders>.Instance.Current.Username(), password, userData, statistics);
				},
				(error, message) =>
				{
					Singleton<Popup>.Instance.Hide();
					if (autoSignInOnFail && HasSignInInformation())
					{
						PerformOfflineSignIn();
					}
					else
					{
						CheckErrorAndNotifySignInFailed(error, message);
					}
				}
			);
		}

		private void CheckErrorAndNotifySignInFailed(PlayFabError error, string message)
		{
			D.Log("Auto-login error: " + error.Error.ToString() + " / " + message);

			signInFailed(error, message);
		}

		/// <summary>
		/// Marks the session signed in from state saved by StoreInformationInComponents, without
		/// any server call, and raises the same success event as an online sign-in.
		/// </summary>
		private void PerformOfflineSignIn()
		{
			LoadInformationInComponents();
			Singleton<Settings>.Instance.Process();
			isSignedIn = true;
			Singleton<News>.Instance.SignedIn();
			CountLogin();
			signInSucceeded();
		}

		/// <summary>
		/// The guest flag is saved at once. When no wait is requested or nothing is pending, the
		/// event fires immediately and the popup is left as it is.
		/// </summary>
		public void PlayAsGuest(bool waitForBackgroundRequests, bool showActivityIndicator)
		{
			Singleton<PersistenceManager>.Instance.SignedInAsGuest();
			Singleton<Settings>.Instance.Process();

			SecurePlayerPrefs.SetBool(isPlayingAsGuestKey, true);
			SecurePlayerPrefs.Save();
			if (waitForBackgroundRequests && HasPendingRequests())
			{
				if (showActivityIndicator) Singleton<Popup>.Instance.Processing();
				WaitForPendingRequestsAnd(() =>
				{
					NotifySignedInAsGuest();
				}
				);
			}
			else
			{
				NotifySignedInAsGuest();
			}
		}

		private void NotifySignedInAsGuest()
		{
			// Events can only be invoked if they're not null - that is, if they have
			// at least one subscriber - so we always double-check this.
			if (!signedInAsGuestThisSession)
			{
				CountLogin();
				signedInAsGuestThisSession = true;
			}
			if (signedInAsGuest != null)
			{
				signedInAsGuest();
			}
		}


		// Sign in with stored account

		public void SignInWithStoredAccount()
		{
			var accountType = StoredAccountType();
			switch(accountType)
			{
				case accountTypeEmail:
				SignInWithStoredEmailAccount(false);
				break;

				case accountTypeFacebook:
				SignInWithStoredFacebookAccount(false);
				break;

				default:
				throw new Exception("Invalid account type.");
			}
		}
		public void SignInWithStoredEmailAccount(bool showPopup = true)
		{
			SignIn(StoredUserName(), StoredPassword(), showPopup, true);
		}

		private void SignInWithStoredFacebookAccount(bool showPopup = true)
		{
			SignInWithFacebookAccessToken(StoredFacebookToken(), showPopup, true);
		}

		private string StoredAccountType()
		{
			return SecurePlayerPrefs.GetString(storedAccountTypeKey);
		}

		private string StoredUserName()
		{
			return SecurePlayerPrefs.GetString(storedUserNameKey);
		}

		private string StoredPassword()
		{
			return SecurePlayerPrefs.GetString(storedPasswordKey);
		}

		private string StoredFacebookToken()
		{
			return SecurePlayerPrefs.GetString(storedFacebookTokenKey);
		}

		// Signed in

		private void SignedInWithUsernameAndPassword(string username, string password, Dictionary<string, string> userData, Dictionary<string, int> statistics)
		{
			SignedInToPlayFab(userData, statistics);
			StoreUsernameAndPasswordSignInInformation(username, password);
			StoreInformationInComponents();

			WaitForPendingRequestsAnd(() =>
				{
					CountLogin();
					signInSucceeded();
				}
			);
		}

		private void SignedUpWithUsernameAndPassword(string username, string password)
		{
			SignedInToPlayFab(new Dictionary<string, string>(), new Dictionary<string, int>());
			StoreUsernameAndPasswordSignInInformation(username, password);
			StoreInformationInComponents();

			WaitForPendingRequestsAnd(() =>
				{
					CountLogin();
					signUpSucceeded();
				}
			);
		}

		/// <summary>
		/// Shared by every online path: it hands the provider's id, user data and statistics to
		/// persistence before settings are reprocessed, so settings see the signed-in account.
		/// </summary>
		private void SignedInToPlayFab(Dictionary<string, string> userData, Dictionary<string, int> statistics)
		{
			Singleton<PersistenceManager>.Instance.SignedIn(Singleton<RemoteDataProviders>.Instance.Current.PlayFabId(), userData, statistics);
			Singleton<Settings>.Instance.Process();
			isSignedIn = true;
			Singleton<News>.Instance.SignedIn();
		}

		private void StoreUsernameAndPasswordSignInInformation(string username, string password)
		{
			SecurePlayerPrefs.SetBool(isSignedInKey, true);
			SecurePlayerPrefs.SetString(storedAccountTypeKey, accountTypeEmail);
			SecurePlayerPrefs.SetString(storedUserNameKey, username);
			SecurePlayerPrefs.SetString(storedPasswordKey, password);
		}

		// Sign out

		public void SignOut()
		{
			justLoggedIn = false;

			SecurePlayerPrefs.SetBool(isSignedInKey, false);
			SecurePlayerPrefs.DeleteKey(isPlayingAsGuestKey);
			SecurePlayerPrefs.DeleteKey(storedAccountTypeKey);
			SecurePlayerPrefs.DeleteKey(storedUserNameKey);
			SecurePlayerPrefs.DeleteKey(storedPasswordKey);
			SecurePlayerPrefs.DeleteKey(storedFacebookTokenKey);
			Singleton<PersistenceManager>.Instance.SignedOut();
			
			Singleton<Settings>.Instance.Process();
			isSignedIn = false;
			
			Singleton<RemoteDataProviders>.Instance.Current.SignOut();
			Singleton<News>.Instance.SignedOut();

			ClearInformationInComponents();
		}

		public bool IsSignedIn()
		{
			return isSignedIn;
		}

		public bool IsPlayingAsGuest()
		{
			return SecurePlayerPrefs.GetBool(isPlayingAsGuestKey, false);
		}

		public bool HasSignInInformation()
		{
			return SecurePlayerPrefs.GetBool(isSignedInKey);
		}

		public string Name()
		{
			return RemoteDataProviders.Instance.Current.Username();			
		}

		public string PlayFabID()
		{
			return RemoteDataProviders.Instance.Current.PlayFabId();
		}

		/// <summary>
		/// Facebook counts as linked when the account info has Facebook details and a non-empty id.
		/// On a cancelled login in the linked branch, onFailure gets a null error, so handlers must
		/// accept null.
		/// </summary>
		public void EnsureLinkedToFacebook(Action onSuccess, Action<PlayFabError, string> onFailure)
		{
			RemoteDataProviders.Instance.Current.GetAccountInfo(
				accountInfo =>
				{
					if ((accountInfo.FacebookInfo != null) && !string.IsNullOrEmpty(accountInfo.PlayFabId))
					{
						// Facebook is linked.
						if (FB.IsLoggedIn)
						{
							// Already logged in.
							onSuccess();
						}
						else
						{
							// Log into Facebook first.
							LoginToFacebook(
								(tokenString) =>
								{
									// Logged in.
									onSuccess();
								},
								() =>
								{
									onFailure(null, "Facebook login was canceled.");
								},
								(error) =>
								{
									onFailure(new PlayFabError(), error);
								}
							);
						}
					}
					else
					{
						// Facebook isn't linked. Attempt to link the account (will trigger a login).
						LinkToFacebookAccount(onSuccess, onFailure);
					}
				},
				(error, message) =>
				{
					onFailure(error, message);
				}
			);
		}

		/// <summary>
		/// Cancellation is checked before the error text, so a cancel with an error message still
		/// reaches onCancel.
		/// </summary>
		private void LoginToFacebook(Action<string> onSuccess, Action onCancel, Action<string> onFailure)
		{
			FB.LogInWithReadPermissions(FacebookPermissions(), (result) =>
				{
					if (result.Cancelled)
					{
						onCancel();
					}
					else if (!string.IsNullOrEmpty(result.Error))
					{
						onFailure(result.Error);
					}
					else
					{
						onSuccess(result.AccessToken.TokenString);
					}
				});
		}

		private void LinkToFacebookAccount(Action onSuccess, Action<PlayFabError, string> onFailure)
		{
			LoginToFacebook(
				(accessToken) =>
				{
					// The provider performs the link with the new token; its own success and
					// failure go straight to the caller's callbacks.
					Singleton<RemoteDataProviders>.Instance.Current.LinkFacebookAccount(accessToken, onSuccess, onFailure);
				},
				() =>
				{
					onFailure(new PlayFabError(), "Facebook login was canceled.");
				},
				(error) =>
				{
					onFailure(new PlayFabError(), error);
				}
			);
		}

		/// <summary>
		/// Signs out first so credentials and saved state are gone, then deletes all persisted data
		/// and saves; settings are reprocessed again to reflect the empty store.
		/// </summary>
		public void ClearLocalData()
		{
			SignOut();
			Singleton<PersistenceManager>.Instance.DeleteAll();
			Singleton<PersistenceManager>.Instance.Save();
			Singleton<Settings>.Instance.Process();
		}

		public bool IsSignedInToFacebook()
		{
			return FB.IsLoggedIn;
		}

		public bool IsConnectedToGameServices()
		{
			return NPBinding.GameServices.LocalUser.IsAuthenticated;
		}

		/// <summary>
		/// The reviewer test account always sees a sale; other players need to be signed in and
		/// have news report one.
		/// </summary>
		public bool IsSalesDay()
		{
			return
				IsLoggedInToTestAccountForReviewers() || (
					IsSignedIn() &&
					Singleton<News>.Instance.IsThereSale()
				);
		}

		public bool JustLoggedIn()
		{
			return justLoggedIn;
		}

		public void RemoveJustLoggedInFlag()
		{
			justLoggedIn = false;
		}

		/// <summary>
		/// The stored date is split on '/' as month/day/year. Comparing year, then month, then day
		/// means one play per local calendar day: a date from earlier today returns false, and any
		/// later day returns true. No stored date allows play.
		/// </summary>
		public bool CanPlayDailyChallenge()
		{
			// Check local date to see whether they've played today already.
			if (IsLoggedInToTestAccountForReviewers() || Singleton<DebugToggles>.Instance.allowUnlimitedDailyChallengePlays)
			{
				return true;
			}
			if (data.HasDailyChallengeDate())
			{
				string[] dateComponents = data.DailyChallengeDate().Split('/');
				var lastDate = new DateTime(int.Parse(dateComponents[2]), int.Parse(dateComponents[0]), int.Parse(dateComponents[1]));
				var currentDate = DateTime.Now;
				return
					(currentDate.Year > lastDate.Year) ||
					(currentDate.Year == lastDate.Year && currentDate.Month > lastDate.Month) ||
					(currentDate.Year == lastDate.Year && currentDate.Month == lastDate.Month && currentDate.Day > lastDate.Day);

			}
			else
			{
				return true;
			}
		}

		/// <summary>
		/// Sets the flag that JustLoggedIn exposes, which RemoveJustLoggedInFlag clears.
		/// </summary>
		private void CountLogin()
		{
			data.CountLogin();

			justLoggedIn = true;
		}

		/// <summary>
		/// Saved here after online sign-in, read back by LoadInformationInComponents during offline
		/// sign-in, and removed by ClearInformationInComponents on sign-out.
		/// </summary>
		private void StoreInformationInComponents()
		{
			Singleton<RemoteDataProviders>.Instance.Current.SaveState();
			Singleton<PersistenceManager>.Instance.SaveState();
		}

		private void ClearInformationInComponents()
		{
			Singleton<RemoteDataProviders>.Instance.Current.DeleteSavedState();
			Singleton<PersistenceManager>.Instance.DeleteSavedState();
		}

		private void LoadInformationInComponents()
		{
			Singleton<RemoteDataProviders>.Instance.Current.LoadState();
			Singleton<PersistenceManager>.Instance.LoadState();
		}

		/// <summary>
		/// Matches the provider's current username against one fixed name. That account gets sales
		/// and unlimited daily challenge plays.
		/// </summary>
		public bool IsLoggedInToTestAccountForReviewers()
		{
			return IsSignedIn() && Name() == "testappreview";
		}
	}
}
