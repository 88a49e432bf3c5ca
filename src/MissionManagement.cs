/*
 * Runs a level in the gameplay scene using the LevelNo saved by the level-select screen. Start
 * shows the MissionStuff entry at index LevelNo-1. Once other code sets the static DropCubes,
 * Update activates the matching cubes entry every frame.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MissionManagement : MonoBehaviour {
    public GameObject[] MissionStuff;
    public static bool DropCubes = false;
    public GameObject[] cubes;
    int LevelNo;
    public Text LevelText;
    // Use this for initialization
    void Start()
    {
        // The static flag is reset because its value carries over between scene loads.
        DropCubes = false;
        LevelNo = PlayerPrefs.GetInt("LevelNo", 1);
        LevelText.text = "Level " +LevelNo;

        MissionStuff[LevelNo - 1].SetActive(true);
    }

    // Update is called once per frame
    void Update()
    {
        if (DropCubes)
        {
            cubes[LevelNo - 1].SetActive(true);
        }
    }
    public void Restart()
    {
        // When the flag is set, Retry lowers the saved level number before reloading.
        if (IsLevelCompleted.LevelCompleted)
        {
            Retry();
        }
        else
        {
            Application.LoadLevel(Application.loadedLevel);
        }
    }

    public void Next()
    {
        Application.LoadLevel(Application.loadedLevel);
    }
    public void Home()
    {
        Application.LoadLevel(0);
    }
    public void Retry()
    {
        
		// A stored 5 becomes 4, and the same scene then reloads.
		PlayerPrefs.SetInt("LevelNo", PlayerPrefs.GetInt("LevelNo", 1) - 1);
		

		Application.LoadLevel(Application.loadedLevel);
    }
}
