/*
 * Holds development switches as serialized boolean fields on a singleton, so each can be set in
 * the Unity inspector and read through the shared instance. The fields only store flags; nothing
 * in this class acts on them.
 */
using Core;
using UnityEngine;

namespace Models
{
  public class DebugToggles : Singleton<DebugToggles>
  {
    [SerializeField]
    public bool fillListsWithTestData;

    [SerializeField]
    public bool fakeSmsSends;

    [SerializeField]
    public bool deletePlayerPrefsAtStartup;

    [SerializeField]
    public bool enableInGameInfo;

    [SerializeField]
    public bool disableSocialSharing;

    [SerializeField]
    public bool allowUnlimitedDailyChallengePlays;

    [SerializeField]
    public bool showCleanDataIconOnSettingsOnAndroid;

    [SerializeField]
    public bool showPlivoDebugInformation;

    [SerializeField]
    public bool useTextShareOnIPads;

    [SerializeField]
    public bool testAds;

    [SerializeField]
    public bool useDevelopmentTitleOnPlayFab;
  }
}
