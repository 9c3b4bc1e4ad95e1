using UnityEngine;

using GoogleMobileAds.Api;

public class AdsManager : SingletonBehaviour<AdsManager>
{

    public bool testMode;
    [Header("AdMob")]
    public string testDeviceId;

    public string adMobMainMenuUnitIdForIos;
    public string adMobGamePassUnitIdForIos;
    public string adMobGameOverUnitIdForIos;

    public string adMobMainMenuUnitIdForAndroid;
    public string adMobGamePassUnitIdForAndroid;
    public string adMobGameOverUnitIdForAndroid;

    private AdRequest adRequest;
    InterstitialAd mainMenuAd;
    InterstitialAd gamePassAd;
    InterstitialAd gameOverAd;

    public enum AdPlacement {MainMenu, GamePass, GameOver};

    private static bool objCreated = false;

    void Awake ()
    {
        if (!objCreated)
        {
            objCreated = true;
            DontDestroyOnLoad (this.gameObject);

            if (testMode)
            {
                adRequest = new AdRequest.Builder()
                    .AddTestDevice("SIMULATOR")
                    .AddTestDevice(testDeviceId)
                    .Build();
            }
            else
            {
                adRequest = new AdRequest.Builder()
                    .Build();
            }

            string adMobMainMenuUnitId = UnitIdForPlatform (adMobMainMenuUnitIdForIos, adMobMainMenuUnitIdForAndroid);
            string adMobGamePassUnitId = UnitIdForPlatform (adMobGamePassUnitIdForIos, adMobGamePassUnitIdForAndroid);
            string adMobGameOverUnitId = UnitIdForPlatform (adMobGameOverUnitIdForIos, adMobGameOverUnitIdForAndroid);

            mainMenuAd = new InterstitialAd (adMobMainMenuUnitId);
            mainMenuAd.AdClosed += HandleAdClosed;
            mainMenuAd.AdOpened += HandleAdOpened;
            mainMenuAd.LoadAd (adRequest);

            gamePassAd = new InterstitialAd (adMobGamePassUnitId);
            gamePassAd.AdClosed += HandleAdClosed;
            gamePassAd.AdOpened += HandleAdOpened;
            gamePassAd.LoadAd (adRequest);

            gameOverAd = new InterstitialAd (adMobGameOverUnitId);
            gameOverAd.AdClosed += HandleAdClosed;
            gameOverAd.AdOpened += HandleAdOpened;
            gameOverAd.LoadAd (adRequest);
        }
        else
        {
            DestroyImmediate (this.gameObject);
        }
    }
    

    private static string UnitIdForPlatform (string unitIdForIos, string unitIdForAndroid)
    {
#if UNITY_IOS
        return unitIdForIos;
#else
        return unitIdForAndroid;
#endif
    }


    private void HandleAdOpened (object sender, System.EventArgs e)
    {
        Debug.Log ("HandleAdOpened");
        AudioListener.pause = true;
    }


    private void HandleAdClosed (object sender, System.EventArgs e)
    {
        Debug.Log ("HandleAdClosed");
        AudioListener.pause = false;

        string adMobMainMenuUnitId = UnitIdForPlatform (adMobMainMenuUnitIdForIos, adMobMainMenuUnitIdForAndroid);
        string adMobGamePassUnitId = UnitIdForPlatform (adMobGamePassUnitIdForIos, adMobGamePassUnitIdForAndroid);
        string adMobGameOverUnitId = UnitIdForPlatform (adMobGameOverUnitIdForIos, adMobGameOverUnitIdForAndroid);

        if (object.ReferenceEquals (sender, mainMenuAd))
        {
            mainMenuAd = new InterstitialAd (adMobMainMenuUnitId);
            mainMenuAd.AdClosed += HandleAdClosed;
            mainMenuAd.AdOpened += HandleAdOpened;
            mainMenuAd.LoadAd (adRequest);
        }
        else if (object.ReferenceEquals (sender, gamePassAd))
        {
            gamePassAd = new InterstitialAd (adMobGamePassUnitId);
            gamePassAd.AdClosed += HandleAdClosed;
            gamePassAd.AdOpened += HandleAdOpened;
            gamePassAd.LoadAd (adRequest);
        }
        else if (object.ReferenceEquals (sender, gameOverAd))
        {
            gameOverAd = new InterstitialAd (adMobGameOverUnitId);
            gameOverAd.AdClosed += HandleAdClosed;
            gameOverAd.AdOpened += HandleAdOpened;
            gameOverAd.LoadAd (adRequest);
        }
    }


    private void ShowAd (InterstitialAd ad)
    {
        if (GameManager.instance.removeAds)
            return;

        if (ad.IsLoaded ())
        {
            ad.Show ();
        }
    }


    public void ShowAd (AdPlacement adPlacement = AdPlacement.MainMenu)
    {
        switch (adPlacement)
        {
            case AdPlacement.MainMenu:
                Debug.Log ("AdMob-->Show main menu ad");
                ShowAd (mainMenuAd);
                break;
            
            case AdPlacement.GamePass:
                Debug.Log ("AdMob-->Show game pass ad");
                ShowAd (gamePassAd);
                break;

            case AdPlacement.GameOver:
                Debug.Log ("AdMob-->Show game over ad");
                ShowAd (gameOverAd);
                break;
        }
    }


}
