/*
 * Holds the menu buttons. New wipes every saved PlayerPrefs value, including unlocks and sound,
 * before loading scene 1.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;

public class UiFun : MonoBehaviour {

	// Use this for initialization
	void Start ()
    {
        AdmobAd.Instance().LoadInterstitialAd(true);  
    
	}
    public void Play()
    {
        Application.LoadLevel(1);
    }
    public void New()
    {
        PlayerPrefs.DeleteAll();
        Application.LoadLevel(1);
    }
}
