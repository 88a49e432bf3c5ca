/*
 * Keeps a single persistent listener that subscribes to the ad agent's banner and interstitial
 * events, which it only logs, and runs a full-screen promo of its own. Start downloads a JSON list
 * of buttons and copies each button's title and image into promoData. LoadAd then picks one button
 * at random and downloads its image. OnGUI draws that image over the whole screen, and a click
 * opens the PlayLink entry at the same index. Escape hides the promo and starts a fresh download,
 * and Space shows it again.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class AdmobAdListener : MonoBehaviour
{
	private static bool _instanceFound = false;
	public bool debug = true;
	public static AdmobAdListener _GamePromoManager;
	[HideInInspector]
	public PromoData promoData;
	private JsonData jsonValue;
	private int index;
	private bool AdLoaded;
	private bool showAd = true;
	private WWW wwwtex;
	public Texture buttonClose;
	public Texture buttonPlay;
	private string scenename;

	private void Awake()
	{
		AdmobAdAgent.RetainGameObject(ref _instanceFound, gameObject);
		AdmobAd.Instance();
	}

	private void OnEnable()
	{
		// A second instance destroys itself and returns before subscribing, so only the first
		// instance ever receives the agent's events.
		if (_GamePromoManager && _GamePromoManager != this)
		{
			DestroyImmediate(gameObject);
			return;
		}
		else
		{
			DontDestroyOnLoad(gameObject);
			_GamePromoManager = this;
		}
		// Each handler added here is removed in OnDisable one for one, so re-enabling never
		// registers a handler twice.
		AdmobAdAgent.OnReceiveAd += OnReceiveAd;
		AdmobAdAgent.OnFailedToReceiveAd += OnFailedToReceiveAd;
		AdmobAdAgent.OnPresentScreen += OnPresentScreen;
		AdmobAdAgent.OnDismissScreen += OnDismissScreen;
		AdmobAdAgent.OnLeaveApplication += OnLeaveApplication;
		AdmobAdAgent.OnReceiveAdInterstitial += OnReceiveAdInterstitial;
		AdmobAdAgent.OnFailedToReceiveAdInterstitial += OnFailedToReceiveAdInterstitial;
		AdmobAdAgent.OnPresentScreenInterstitial += OnPresentScreenInterstitial;
		AdmobAdAgent.OnDismissScreenInterstitial += OnDismissScreenInterstitial;
		AdmobAdAgent.OnLeaveApplicationInterstitial += OnLeaveApplicationInterstitial;
		AdmobAdAgent.OnAdShown += OnAdShown;
		AdmobAdAgent.OnAdHidden += OnAdHidden;
	}

	private void OnDisable()
	{
		// A duplicate destroyed in OnEnable still runs this method, but removing a handler that
		// was never added leaves the event unchanged.
		AdmobAdAgent.OnReceiveAd -= OnReceiveAd;
		AdmobAdAgent.OnFailedToReceiveAd -= OnFailedToReceiveAd;
		AdmobAdAgent.OnPresentScreen -= OnPresentScreen;
		AdmobAdAgent.OnDismissScreen -= OnDismissScreen;
		AdmobAdAgent.OnLeaveApplication -= OnLeaveApplication;
		AdmobAdAgent.OnReceiveAdInterstitial -= OnReceiveAdInterstitial;
		AdmobAdAgent.OnFailedToReceiveAdInterstitial -= OnFailedToReceiveAdInterstitial;
		AdmobAdAgent.OnPresentScreenInterstitial -= OnPresentScreenInterstitial;
		AdmobAdAgent.OnDismissScreenInterstitial -= OnDismissScreenInterstitial;
		AdmobAdAgent.OnLeaveApplicationInterstitial -= OnLeaveApplicationInterstitial;
		AdmobAdAgent.OnAdShown -= OnAdShown;
		AdmobAdAgent.OnAdHidden -= OnAdHidden;
	}

	private void OnReceiveAd()
	{
		// All the event handlers below only log, and only while debug is true; none of them
		// changes the promo state.
		if (debug)
		{
			Debug.Log(GetType().ToString() + " - OnReceiveAd() Fired.");
		}
	}

	private void OnFailedToReceiveAd(string err)
	{
		if (debug)
		{
			Debug.Log(GetType().ToString() + " - OnFailedToReceiveAd() Fired. Error: " + err);
		}
	}

	private void OnPresentScreen()
	{
		if (debug)
		{
			Debug.Log(GetType().ToString() + " - OnPresentScreen() Fired.");
		}
	}

	private void OnDismissScreen()
	{
		if (debug)
		{
			Debug.Log(GetType().ToString() + " - OnDismissScreen() Fired.");
		}
	}

	private void OnLeaveApplication()
	{
		if (debug)
		{
			Debug.Log(GetType().ToString() + " - OnLeaveApplication() Fired.");
		}
	}

	private void OnReceiveAdInterstitial()
	{
		if (debug)
		{
			Debug.Log(GetType().ToString() + " - OnReceiveAdInterstitial() Fired.");
		}
	}

	private void OnFailedToReceiveAdInterstitial(string err)
	{
		if (debug)
		{
			Debug.Log(GetType().ToString() + " - OnFailedToReceiveAdInterstitial() Fired. Error: " + err);
		}
	}

	private void OnPresentScreenInterstitial()
	{
		if (debug)
		{
			Debug.Log(GetType().ToString() + " - OnPresentScreenInterstitial() Fired.");
		}
	}

	private void OnDismissScreenInterstitial()
	{
		if (debug)
		{
			Debug.Log(GetType().ToString() + " - OnDismissScreenInterstitial() Fired.");
		}
	}

	private void OnLeaveApplicationInterstitial()
	{
		if (debug)
		{
			Debug.Log(GetType().ToString() + " - OnLeaveApplicationInterstitial() Fired.");
		}
	}

	private void OnAdShown()
	{
		if (debug)
		{
			Debug.Log(GetType().ToString() + " - OnAdShown() Fired.");
		}
	}

	private void OnAdHidden()
	{
		if (debug)
		{
			Debug.Log(GetType().ToString() + " - OnAdHidden() Fired.");
		}
	}

	/// <summary>
	/// Runs as a coroutine that waits for the download. On error it only logs, leaving AdLoaded and
	/// the current index as they were. OnAdClose starts it again for a new download.
	/// </summary>
	private IEnumerator Start()
	{
		WWW www = new WWW("https://promo.example/PortraitPromot.json");
		yield return www;
		if (www.error == null)
		{
			ProcessJson(www.text);
		}
		else
		{
			Debug.Log("ERROR: " + www.error);
		}
	}

	private void ProcessJson(string jsonString)
	{
		jsonValue = JsonMapper.ToObject(jsonString);
		parseJSON pjson = new parseJSON();
		pjson.title = jsonValue["title"].ToString();
		pjson.id = jsonValue["ID"].ToString();
		pjson.but_title = new ArrayList();
		pjson.but_image = new ArrayList();
		promoData.PlayLink.Clear();
		promoData.ImgLink.Clear();
		for (int i = 0; i < jsonValue["buttons"].Count; i++)
		{
			// Titles and images are appended in step, so one index pairs them. Each download
			// replaces the entries held before.
			promoData.PlayLink.Add(jsonValue["buttons"][i]["title"].ToString());
			promoData.ImgLink.Add(jsonValue["buttons"][i]["image"].ToString());
			pjson.but_title.Add(jsonValue["buttons"][i]["title"].ToString());
			pjson.but_image.Add(jsonValue["buttons"][i]["image"].ToString());
		}
		// The image is chosen only after both lists are refilled, because LoadAd indexes into
		// ImgLink.
		StartCoroutine(LoadAd());
	}

	public IEnumerator LoadAd()
	{
		// The integer Random.Range excludes its upper bound, so three buttons give an index of 0,
		// 1 or 2. The index is kept in a field so that OnGUI opens the link paired with the shown
		// image.
		index = Random.Range(0, jsonValue["buttons"].Count);
		wwwtex = new WWW(promoData.ImgLink[index]);
		yield return wwwtex;
		// AdLoaded becomes true only when a texture arrives, and OnGUI draws nothing until then.
		if (wwwtex.texture != null)
		{
			AdLoaded = true;
			Debug.Log("add loaded");
			yield return new WaitForSeconds(3f);
		}
		else
		{
			Debug.Log("No Detwork or ad not loaded");
			AdLoaded = false;
		}
	}

	private void OnGUI()
	{
		// The button covers the same full-screen rectangle as the texture, so a click anywhere
		// opens the link.
		if (AdLoaded && showAd)
		{
			GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), wwwtex.texture, ScaleMode.StretchToFill, true, 1f);
			if (GUI.Button(new Rect(0f, 0f, Screen.width, Screen.height), buttonPlay))
			{
				Application.OpenURL(promoData.PlayLink[index]);
			}
		}
	}

	private void Update()
	{
		// Escape hides the promo and refetches, which replaces the lists and picks a new index.
		// Space only sets showAd again.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			OnAdClose();
		}
		if (Input.GetKeyDown(KeyCode.Space))
		{
			ShowPromoAdvertisement();
		}
	}

	public void ShowPromoAdvertisement()
	{
		showAd = true;
	}

	public void OnAdClose()
	{
		showAd = false;
		StartCoroutine(Start());
	}
}
