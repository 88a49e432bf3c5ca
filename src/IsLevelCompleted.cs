using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Counts IceCubes-tagged colliders inside this trigger. When the count passes CubesToFill, and the
/// scene is not index 0 and the level is not the last mission, it marks the level complete. It then
/// shows ads and the complete panel after 1.5 seconds and saves the level and unlock progress.
/// Update turns on gravity when cubes drop and shows the game-over panel when GameOver is set. The
/// static flags are reset in Awake.
/// </summary>
public class IsLevelCompleted : MonoBehaviour
{
	public Transform location;
	private int NumOfCubes;
	public int CubesToFill = 30;
	public static bool LevelCompleted;
	public static bool GameOver;
	public GameObject LevelCompletePanel;
	public GameObject GameOverPanel;
	public AudioSource cubes;
	public GameObject timer;
	public GameObject LevelText;
	public SpriteRenderer Emoji;
	public Sprite HappyEmojy;
	public Sprite WonderEmojy;
	public Rigidbody2D[] Rbies;
	public int LastMissionIndex = 26;

	private void Awake()
	{
		if (Advertisement.isSupported)
		{
			Advertisement.Initialize("ccc");
		}
		LevelCompleted = false;
		GameOver = false;
	}

	private void ShowAds()
	{
		// The integer range gives 0 to 7, so only a roll of 4 (one in eight) tries the
		// Advertisement path. If that path is not ready, the code falls back to the interstitial.
		if (Random.Range(0, 8) != 4)
		{
			AdmobAd.Instance().ShowInterstitialAd();
			AdmobAd.Instance().LoadInterstitialAd(true);
		}
		else if (Advertisement.IsReady() && Advertisement.isInitialized)
		{
			Advertisement.Show();
			Advertisement.Initialize("cccc");
		}
		else
		{
			AdmobAd.Instance().ShowInterstitialAd();
			AdmobAd.Instance().LoadInterstitialAd(true);
		}
	}

	private void OnTriggerEnter2D(Collider2D other)
	{
		if (other.tag != "IceCubes")
		{
			return;
		}
		cubes.Play();
		NumOfCubes++;
		// Exits decrement the count, so it tracks the cubes present now. With CubesToFill at 30,
		// the 31st cube completes the level, and LevelCompleted stops any repeat.
		if (NumOfCubes <= CubesToFill || LevelCompleted || GameOver)
		{
			return;
		}
		Emoji.sprite = HappyEmojy;
		if (Application.loadedLevel != 0 && PlayerPrefs.GetInt("LevelNo") != LastMissionIndex)
		{
			Invoke("ShowAds", 1.5f);
			timer.SetActive(false);
			LevelCompleted = true;
			LevelText.SetActive(false);
			Invoke("DelayComplete", 1.5f);
			int chapterNo = PlayerPrefs.GetInt("ChapterNo", 1);
			// The unlock count is raised only when the highest unlocked level is beaten. With 5
			// unlocked, level 5 raises it to 6, while replaying level 3 leaves it at 5. LevelNo
			// always advances.
			if (PlayerPrefs.GetInt("LevelNo", 1) == PlayerPrefs.GetInt("NoOfLevelsUnlocked" + chapterNo, 1))
			{
				PlayerPrefs.SetInt("NoOfLevelsUnlocked" + chapterNo, PlayerPrefs.GetInt("LevelNo", 1) + 1);
			}
			PlayerPrefs.SetInt("LevelNo", PlayerPrefs.GetInt("LevelNo", 1) + 1);
		}
	}

	private void DelayComplete()
	{
		LevelCompletePanel.SetActive(true);
	}

	private void OnTriggerExit2D(Collider2D other)
	{
		if (other.tag == "IceCubes")
		{
			NumOfCubes--;
		}
	}

	private void Update()
	{
		// Checking for zero gravity makes this switch run only once.
		if (MissionManagement.DropCubes && GetComponent<Rigidbody2D>().gravityScale == 0f)
		{
			Emoji.sprite = WonderEmojy;
			GetComponent<Rigidbody2D>().gravityScale = 1f;
			foreach (Rigidbody2D rigidbody2D in Rbies)
			{
				rigidbody2D.gravityScale = 1f;
			}
		}
		// The panel is activated in the same frame, so the activeInHierarchy test keeps ads from
		// being queued every frame.
		if (GameOver && !GameOverPanel.activeInHierarchy && PlayerPrefs.GetInt("LevelNo") != LastMissionIndex && !LevelCompleted)
		{
			Invoke("ShowAds", 1f);
			GameOverPanel.SetActive(true);
		}
	}
}
