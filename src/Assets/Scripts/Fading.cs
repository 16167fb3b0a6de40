/*
 * Fades a full-screen image between black and clear and drives scene changes through a static
 * singleton. LoadScene saves the target under "loc". It may swap in a random trader, ambush or
 * treasury scene, then starts FadeToBlack. FadeToBlack loads the scene locally, optionally through
 * a loading-screen scene, or via Bolt on the server. Start runs FadeToClear on each new instance.
 * On a network client, FadeToClear keeps the screen black until the local player and level are
 * ready.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;

public class Fading : MonoBehaviour
{
	/// <summary>
	/// Set in Awake; the static methods dereference it, so they need an awakened instance.
	/// </summary>
	public static Fading Instance { get; set; }

	public Image fadeImage;
	public float duration;

	const string loadingScreenScene = "_loadingScreen";

	public float campMod = 0;

	void Awake()
	{
		Instance = this;
	}
	void Start()
	{
		// Undoes the timeScale of 0 that FadeToBlack sets offline before loading.
		Time.timeScale = 1;
		StartCoroutine(FadeToClear());
	}

	public static void LoadScene(string sceneName, bool destroyCamera = false, bool useLoadingScreen = true, bool useRandomEvents = true, bool isRestore = false)
	{
		useRandomEvents &= !isRestore;
		// Stops a fade already running so two coroutines don't fight over fadeImage.
		Instance.StopAllCoroutines();

		FileBasedPrefs.SetString("loc", sceneName);

		if(useRandomEvents)
			PlayerPrefs.SetString("prevLocation", SceneManager.GetActiveScene().name);
		// Each branch draws a fresh random value, so chances chain. At trader level 0: trader
		// 0.05, ambush 0.95×0.06≈0.057, treasury 0.95×0.94×0.04≈0.036.
		if (useRandomEvents && sceneName != "mainMenu" && sceneName != "world" && GameManager.Instance && !GameManager.Instance.BossArena && UnityEngine.Random.value < TraderChance(FileBasedPrefs.GetInt("bld_trader",0)))
		{
			Instance.StartCoroutine(Instance.FadeToBlack("_shop", destroyCamera, useLoadingScreen));
		}
		else if (useRandomEvents && sceneName != "mainMenu" && sceneName != "world" && GameManager.Instance && !GameManager.Instance.BossArena && UnityEngine.Random.value < 0.06f)
		{
			if(UnityEngine.Random.value < 0.5f)
				Instance.StartCoroutine(Instance.FadeToBlack("_ambush", destroyCamera, useLoadingScreen));
			else
				Instance.StartCoroutine(Instance.FadeToBlack("_ambush2", destroyCamera, useLoadingScreen));
		}
		else if (useRandomEvents && sceneName != "mainMenu" && sceneName != "world" && GameManager.Instance && !GameManager.Instance.BossArena && UnityEngine.Random.value < 0.04f)
		{
			if (UnityEngine.Random.value < 0.5f)
				Instance.StartCoroutine(Instance.FadeToBlack("_treasury1", destroyCamera, useLoadingScreen));
			else
				Instance.StartCoroutine(Instance.FadeToBlack("_treasury3", destroyCamera, useLoadingScreen));
		}
		else
		{
			// prevLocation, set above, survives only when an event scene replaced the requested
			// one.
			PlayerPrefs.DeleteKey("prevLocation");
			Instance.StartCoroutine(Instance.FadeToBlack(sceneName, destroyCamera, useLoadingScreen));
		}
		FileBasedPrefs.ManualySave();
	}
	/// <summary>
	/// Skips random events; when not connected it only saves, with no fade or load.
	/// </summary>
	public static void LoadScene_Network(string sceneName, bool destroyCamera = false, bool useLoadingScreen = true)
	{
		Instance.StopAllCoroutines();

		FileBasedPrefs.SetString("loc", sceneName);
		if (BoltNetwork.IsConnected)
		{
			PlayerPrefs.DeleteKey("prevLocation");
			Instance.StartCoroutine(Instance.FadeToBlack(sceneName, destroyCamera, useLoadingScreen));
		}
		else
		{
			FileBasedPrefs.ManualySave();
		}
	}

	/// <summary>
	/// Base 0.05 plus a bonus for levels 1–5; any other level stays 0.05. Example: level 3 gives
	/// 0.13.
	/// </summary>
	static float TraderChance(int lvl)
	{
		float f = 0.05f;
		if (lvl == 1)
			f += 0.03f;
		else if (lvl == 2)
			f += 0.05f;
		else if (lvl == 3)
			f += 0.08f;
		else if (lvl == 4)
			f += 0.12f;
		else if (lvl == 5)
			f += 0.15f;
		return f;
	}

	public IEnumerator FadeToClear()
	{
		fadeImage.gameObject.SetActive(true);

		fadeImage.color = Color.black;

		string scene = SceneManager.GetActiveScene().name;
		if (BoltNetwork.IsConnected && BoltNetwork.IsClient)
		{
			bool staticLoc = LobbyManager.CheckStaticLocation(scene);
			if (GameManager.Instance)
			{
				// && binds tighter than ||. Waits while the player is missing, or a generated
				// level has no floor yet, or a spawn point is cached while the player still sits
				// at negative x (such as the -50,-50 parking spot). The player is kept immortal
				// meanwhile.
				while(GameManager.Instance.Player_Mine(true) == null || (!staticLoc && GenerationManager.Instance.GEN.floor == null || (GlobalEventListener_Dungeon.CachedSpawnPosition.x >= 0 && GameManager.Instance.Player_Mine(true).transform.position.x < 0)))
				{
					if (GameManager.Instance.Player_Mine(true))
						GameManager.Instance.Player_Mine(true).Immortal = true;
					yield return new WaitForSecondsRealtime(0.2f);
				}
				// A further 1.2 s of grace before immortality is lifted.
				yield return new WaitForSecondsRealtime(0.2f * 6);
				if (GameManager.Instance.Player_Mine(true))
					GameManager.Instance.Player_Mine(true).Immortal = false;
			}
		}
		while (fadeImage.color != Color.clear)
		{
			// Each frame moves 0.05×duration of the remaining way. This only ends because Unity's
			// Color equality is approximate.
			fadeImage.color = Color.Lerp(fadeImage.color, Color.clear, 0.05f * duration);
			yield return new WaitForEndOfFrame();
		}

		fadeImage.gameObject.SetActive(false);
	}
	public IEnumerator FadeToBlack_Simple()
	{
		fadeImage.gameObject.SetActive(true);

		fadeImage.color = Color.clear;

		// Saves prefs before the screen goes black.
		if (GameManager.Instance) GameManager.Instance.SavePrefs();

		while (fadeImage.color != Color.black)
		{
			fadeImage.color = Color.Lerp(fadeImage.color, Color.black, 0.1f * duration);
			yield return null;
		}

		// Parks the player at (-50,-50) and forces the networked transform to match. FadeToClear's
		// negative-x check waits on this.
		if (BoltNetwork.IsConnected && GameManager.Instance.Player_Mine(true))
		{
			GameManager.Instance.Player_Mine(true).transform.position = new Vector3(-50, -50);
			GameManager.Instance.Player_Mine(true).BoltEntityCreature.state.ForceTransform(GameManager.Instance.Player_Mine(true).BoltEntityCreature.state.CreatureTransform, new Vector3(-50, -50));
		}
	}

	IEnumerator FadeToBlack(string sceneName, bool destroyCamera = false, bool useLoadingScreen = true)
	{
		fadeImage.gameObject.SetActive(true);
		// Steps are per frame, not scaled by time, so the fade still runs at timeScale 0.
		if (!BoltNetwork.IsConnected)
		{
			Time.timeScale = 0;
		}

		while (fadeImage.color != Color.black)
		{
			fadeImage.color = Color.Lerp(fadeImage.color, Color.black, 0.1f * duration);
			yield return null;
		}

		if (BoltNetwork.IsConnected)
		{
			if (BoltNetwork.IsServer)
			{
				if (GameManager.Instance)
				{
					// Other players' physics is disabled before the server loads the scene for
					// everyone.
					GameManager.Instance.Players_Normalize();
					foreach (var p in GameManager.Instance.Players_Other())
					{

						p.GetComponent<Rigidbody2D>().simulated = false;
						p.GetComponent<Rigidbody2D>().isKinematic = true;
					}
				}
				BoltNetwork.LoadScene(sceneName);
			}
			else if (BoltNetwork.IsConnected && GameManager.Instance.Player_Mine(true))
			{
				GameManager.Instance.Player_Mine(true).transform.position = new Vector3(-50, -50);
				GameManager.Instance.Player_Mine(true).BoltEntityCreature.state.ForceTransform(GameManager.Instance.Player_Mine(true).BoltEntityCreature.state.CreatureTransform, new Vector3(-50, -50));
			}
		}
		else{
			if (useLoadingScreen)
			{
				// The real target is stored under "sceneName" before switching to the
				// loading-screen scene.
				FileBasedPrefs.SetString("sceneName", sceneName);
				SceneManager.LoadScene(loadingScreenScene);
			}
			else
				SceneManager.LoadScene(sceneName);
		}
	}
	/// <summary>
	/// Only fades from clear to black; loads nothing.
	/// </summary>
	IEnumerator FadeToBlack_Network(string sceneName, bool destroyCamera = false, bool useLoadingScreen = true)
	{
		fadeImage.gameObject.SetActive(true);

		fadeImage.color = Color.clear;

		while (fadeImage.color != Color.black)
		{
			fadeImage.color = Color.Lerp(fadeImage.color, Color.black, 0.1f * duration);
			yield return null;
		}
	}
}
