/*
 * Drives the chapter's level-select screen from saved PlayerPrefs. Start restores the sound
 * setting, reads the current chapter and how many of its levels are unlocked, and shows the level
 * buttons with the unlocked ones made clickable. StartLevel, Back and GamePlay load scenes.
 * StartLevel also shows interstitial ads through AdmobAd. StartLevel relies on chapterNo and
 * noOfLevelsUnlocked, which are only set in Start.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class LevelSelection : MonoBehaviour {
    public GameObject[] Levels;
    public GameObject[] Locks;
    int NoOfLevelsInChapter = 10;
    int noOfLevelsUnlocked;
    int chapterNo;
    public GameObject LoadingScreen;
    public int[,] RewardAmounts;
    public GameObject soundOn;
    public GameObject soundOff;
    int music;
    public static bool lev;
    public GameObject levelsss,mainu;
    public static bool Ifgameover = false;
	// Use this for initialization
	void Start () {
        // A stored 0 means sound on and 1 means muted, so a fresh install defaults to sound on.
        music = PlayerPrefs.GetInt("music", 0);
        if (music == 0)
        {
            AudioListener.volume = 1;
            soundOn.gameObject.SetActive(true);
            soundOff.gameObject.SetActive(false);
        }
        else
        {
            AudioListener.volume = 0;
            soundOn.gameObject.SetActive(false);
            soundOff.gameObject.SetActive(true);
        }
        // Four rows of thirteen amounts, one row for each of the four chapters in the switch
        // below.
        RewardAmounts = new int[,] { { 200, 500, 750, 800, 1000, 1200, 1500, 1800, 2000, 2500, 2800, 3000, 3500 }, 
                                    { 200, 500, 750, 800, 1000, 1200, 1500, 1800, 2000, 2500, 2800, 3000, 3500 },  
                                    { 1000, 2000, 4000, 5000, 8000, 1200, 1500, 1800, 2000, 2500, 2800, 3000, 3500 },  
                                    { 10000, 10000, 10000, 10000, 10000, 1200, 1500, 1800, 2000, 2500, 2800, 3000, 3500 }  };
        chapterNo = PlayerPrefs.GetInt("ChapterNo", 1);
        // The key has the chapter appended, so chapter 2 reads "NoOfLevelsUnlocked2". The default
        // of 1 keeps the first level open.
        noOfLevelsUnlocked = PlayerPrefs.GetInt("NoOfLevelsUnlocked" + chapterNo, 1);
        // Any chapter outside 1–4 keeps the default of 10 levels.
        switch (chapterNo)
        {

            case 1: NoOfLevelsInChapter = 13;
                break;
            case 2: NoOfLevelsInChapter = 5;
                break;
            case 3: NoOfLevelsInChapter = 5;
                break;
            case 4: NoOfLevelsInChapter = 5;
                break;

        }


        // Levels needs at least NoOfLevelsInChapter entries, and Locks and Levels need at least
        // noOfLevelsUnlocked entries. For example, 3 unlocked levels clears the locks at indexes
        // 0–2.
        for (int i = 0; i < NoOfLevelsInChapter; i++)
        {
            Levels[i].gameObject.SetActive(true);
            for (int j = 0; j < noOfLevelsUnlocked; j++)
            {
                Locks[j].gameObject.SetActive(false);
                Levels[j].GetComponent<Button>().interactable = true;
            }
        }

        if (Advertisement.isSupported)
        {
            Advertisement.Initialize("UNITY_ADS_GAME_ID", false);
        }

    }
	// Update is called once per frame
    void Update()
    {

    }
    public void StartLevel(int levelNo)
    {
        // levelNo is 1-based and is compared directly with the unlock count, so asking for level 4
        // with 3 unlocked does nothing.
        if (levelNo <= noOfLevelsUnlocked)
        {
            LoadingScreen.gameObject.SetActive(true);

            // The scene index depends on the chapter. Chapter 1 uses scene 1 for every level.
            // Chapters 2 and 3 load levelNo+2, so level 1 loads scene 3. Chapter 4 loads
            // levelNo+6, so level 1 loads scene 7.
            switch (chapterNo)
            {
                case 1:
                    // LevelNo is saved before the load so the gameplay scene can read it on start.
                    PlayerPrefs.SetInt("LevelNo", levelNo);
                    Application.LoadLevel(1);
                    // In chapter 1 an ad shows only on even levels, such as 2 and 4. The other
                    // chapters show one on every start, then request another load.
                    if (levelNo % 2 == 0)
                    {
                        AdmobAd.Instance().ShowInterstitialAd();
                        AdmobAd.Instance().LoadInterstitialAd(true);
                    }

                    break;
                case 2:
                    PlayerPrefs.SetInt("LevelNo", levelNo);
                    Application.LoadLevel(levelNo + 2);                          
                                AdmobAd.Instance().ShowInterstitialAd();
                                AdmobAd.Instance().LoadInterstitialAd(true);                          
                  
                    break;
                case 3:
                    PlayerPrefs.SetInt("LevelNo", levelNo);
                    Application.LoadLevel(levelNo + 2);
                                AdmobAd.Instance().ShowInterstitialAd();
                                AdmobAd.Instance().LoadInterstitialAd(true);                         
                    
                    break;
                case 4:
                    PlayerPrefs.SetInt("LevelNo", levelNo);
                    Application.LoadLevel(levelNo + 6);
                                AdmobAd.Instance().ShowInterstitialAd();
                                AdmobAd.Instance().LoadInterstitialAd(true);                          
                    break;
            }

       
        }
    }
    /// <summary>
    /// Shows the loading screen and returns to scene 1, the same as GamePlay.
    /// </summary>
    public void Back()
    {
        LoadingScreen.gameObject.SetActive(true);
        Application.LoadLevel(1);
    }
    public void QuitGame()
    {
        Debug.Log("quit");
        Application.Quit();
        AdmobAd.Instance().ShowInterstitialAd();
        AdmobAd.Instance().LoadInterstitialAd(false);
    }
    /// <summary>
    /// Re-reads the stored flag rather than the cached field, then flips the volume, the flag and
    /// the icons together.
    /// </summary>
    public void AudioToggle()
    {
        music = PlayerPrefs.GetInt("music", 0);
        if (music == 0)
        {
            AudioListener.volume = 0;
            PlayerPrefs.SetInt("music", 1);
            soundOn.gameObject.SetActive(false);
            soundOff.gameObject.SetActive(true);
        }
        else
        {
           AudioListener.volume = 1;
            PlayerPrefs.SetInt("music", 0);
            soundOn.gameObject.SetActive(true);
            soundOff.gameObject.SetActive(false);
        }
    }
    public void GamePlay()
    {
        LoadingScreen.gameObject.SetActive(true);
        Application.LoadLevel(1);
    }
    public void Rateus(string link)
    {
        Application.OpenURL(link);
    }
}
