// The start: does Unity's part and no more. It builds the scenes in code from the real scripts, with
// blank placeholders for art, then turns typed commands, one a line, into a player's input.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

static class Program
{
	// The no-draw zone's screen rectangle, in pixels from the bottom left: the top strip of the screen.
	static readonly Rect NoDrawZone = new Rect(0, 1160, Screen.width, 120);
	/// <summary>
	/// Set each time Level builds a scene, and left pointing at the old objects once that scene is
	/// destroyed.
	/// </summary>
	static GameObject glass, zone;
	/// <summary>
	/// Whether the pointer was inside the zone on the previous frame, so that leaving the zone can
	/// be told apart from staying outside it.
	/// </summary>
	static bool overZone;

	static void Main()
	{
		// The menu is index 0 and every other index gets the same level builder, so a scene index
		// only chooses between the two builders.
		Engine.scenes[0] = Menu;
		for (int i = 1; i < Engine.scenes.Length; i++)
		{
			Engine.scenes[i] = Level;
		}
		Engine.Load(0);
		// One frame runs before any input is read, so the menu's scripts get Start and Update
		// without a command.
		Frame();
		string line;
		while (!Application.quit && (line = Console.ReadLine()) != null)
		{
			try
			{
				Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
			}
			catch (Exception e)
			{
				// Any failure prints its innermost message after "?" and the loop reads on, such
				// as a click naming a type with no active instance or a method that throws.
				Console.WriteLine("? " + e.GetBaseException().Message);
			}
		}
	}

	static GameObject Make(string name, bool active = true)
	{
		GameObject go = new GameObject(name);
		go.SetActive(active);
		return go;
	}

	static GameObject[] Many(string name, int count, bool active) => Enumerable.Range(1, count).Select(i => Make(name + i, active)).ToArray();

	static void Menu()
	{
		Make("Menu").AddComponent<UiFun>();
		LevelSelection levels = Make("LevelSelection").AddComponent<LevelSelection>();
		levels.Levels = Many("Level", 26, false);
		foreach (GameObject level in levels.Levels)
		{
			// Buttons start disabled, so any button shown as interactable was turned on by the
			// scripts.
			level.AddComponent<Button>().interactable = false;
		}
		levels.Locks = Many("Lock", 26, true);
		levels.soundOn = Make("SoundOn");
		levels.soundOff = Make("SoundOff");
		levels.LoadingScreen = Make("LoadingScreen", false);
		levels.levelsss = Make("LevelsPanel");
		levels.mainu = Make("MainMenuPanel");
		Make("EventSystem").AddComponent<EventSystem>();
		AdmobAdListener promo = Make("Promo").AddComponent<AdmobAdListener>();
		promo.buttonPlay = new Texture { name = "buttonPlay" };
		promo.buttonClose = new Texture { name = "buttonClose" };
	}

	static void Level()
	{
		Make("Main Camera").AddComponent<Camera>();
		Make("EventSystem").AddComponent<EventSystem>();
		MissionManagement missions = Make("MissionManagement").AddComponent<MissionManagement>();
		missions.MissionStuff = Many("Mission", 26, false);
		missions.cubes = Many("Cubes", 26, false);
		missions.LevelText = Make("LevelText").AddComponent<Text>();
		GameObject timer = Make("Timer", false);
		DrawLine2D draw = Make("DrawLine2D").AddComponent<DrawLine2D>();
		draw.Pencil = Make("Pencil", false);
		draw.TutorialStuff = Many("Tutorial", 2, true);
		draw.shader = new Shader();
		draw.color = new Color(0, 0, 0, 1);
		draw.TimeText = Make("TimeText").AddComponent<Text>();
		draw.TimeText.transform.SetParent(timer.transform);
		glass = Make("Glass");
		// Gravity starts at 0 so Show can tell when the scripts turn it on.
		glass.AddComponent<Rigidbody2D>().gravityScale = 0;
		IsLevelCompleted level = glass.AddComponent<IsLevelCompleted>();
		level.LevelCompletePanel = Make("LevelCompletePanel", false);
		level.GameOverPanel = Make("GameOverPanel", false);
		level.cubes = glass.AddComponent<AudioSource>();
		level.timer = timer;
		level.LevelText = missions.LevelText.gameObject;
		level.Emoji = Make("Emoji").AddComponent<SpriteRenderer>();
		level.HappyEmojy = new Sprite { name = "Happy" };
		level.WonderEmojy = new Sprite { name = "Wonder" };
		level.Rbies = missions.cubes.Select(c => c.AddComponent<Rigidbody2D>()).ToArray();
		foreach (Rigidbody2D cubes in level.Rbies)
		{
			cubes.gravityScale = 0;
		}
		zone = Make("NoDrawZone");
		zone.AddComponent<OnMouseOverExample>();
	}

	static void Run(string[] words)
	{
		switch (words.FirstOrDefault())
		{
			case "click":
				// The first active component whose class name is the second word is found at call
				// time. Its public method named by the third word is then called by reflection.
				MonoBehaviour target = Engine.All<MonoBehaviour>().First(b => b.GetType().Name == words[1] && b.gameObject.activeInHierarchy);
				// A fourth word is the single argument: an int when it parses, as 4 in "click
				// LevelSelection StartLevel 4", else the string, such as a link. With fewer words,
				// no arguments are passed.
				object[] args = words.Length < 4 ? null : new object[] { int.TryParse(words[3], out int n) ? n : words[3] };
				target.GetType().GetMethod(words[2]).Invoke(target, args);
				// The click's frame, and the next, where a scene that the click loaded starts.
				Frame();
				Frame();
				break;
			case "draw":
				// Engine.Frame clears pressed after the first point's frame, so GUI.Button sees
				// one press while the button stays held through every point.
				Input.button = Input.pressed = true;
				foreach (float[] point in words.Skip(1).Select(p => p.Split(',').Select(float.Parse).ToArray()))
				{
					Input.mousePosition = new Vector3(point[0], point[1], 0);
					Frame();
				}
				// The release's frame, and the next, where the finished stroke takes effect.
				Input.button = false;
				Frame();
				Frame();
				break;
			case "key":
				// keysDown is cleared after this frame, so the key is down for exactly one frame.
				Input.keysDown.Add(Enum.Parse<KeyCode>(words[1]));
				Frame();
				break;
			case "cubes":
				int count = int.Parse(words[1]);
				// One inactive IceCubes-tagged collider stands for every cube and is sent once per
				// unit: "cubes 31" is 31 entries and "cubes -1" is one exit.
				GameObject cube = Make("IceCube", false);
				cube.tag = "IceCubes";
				Collider2D collider = cube.AddComponent<Collider2D>();
				for (int i = 0; i < Math.Abs(count); i++)
				{
					glass.SendMessage(count > 0 ? "OnTriggerEnter2D" : "OnTriggerExit2D", collider);
				}
				Frame();
				break;
			case "wait":
				// Seconds become frames at Engine.dt each: wait 6.5 runs 325 frames and wait 0.1
				// runs 5, while a negative time runs none.
				for (int i = (int)Math.Round(double.Parse(words[1]) / Engine.dt); i > 0; i--)
				{
					Frame();
				}
				break;
			case "show":
				Show();
				break;
			default:
				Console.WriteLine("commands: click TYPE METHOD [ARG], draw X,Y [X,Y ...], key NAME, cubes N, wait S, show");
				break;
		}
	}

	// One frame, with OnMouseOver sent to the no-draw zone while the pointer is inside it and OnMouseExit once it leaves.
	static void Frame()
	{
		bool over = zone && NoDrawZone.Contains(Input.mousePosition);
		// OnMouseOver goes every frame the pointer is inside. OnMouseExit goes only on the first
		// frame outside, while overZone still holds the last frame's true.
		if (zone && (over || overZone))
		{
			zone.SendMessage(over ? "OnMouseOver" : "OnMouseExit");
		}
		overZone = over;
		Engine.Frame();
	}

	static void Show()
	{
		Console.WriteLine("scene " + Application.loadedLevel);
		foreach (GameObject go in Engine.objects.Where(o => o.activeInHierarchy))
		{
			Console.WriteLine(go.name + string.Concat(go.components.Select(Describe)));
		}
		// This holds only what OnGUI drew in the last frame, since Engine.Frame clears the list
		// first.
		foreach (Texture drawn in GUI.drawn)
		{
			Console.WriteLine("drawn " + drawn.name);
		}
		Console.WriteLine("prefs" + string.Concat(PlayerPrefs.Saved.Select(p => " " + p.Key + "=" + p.Value)));
	}

	static string Describe(Component c) => c switch
	{
		Text t => " text=\"" + t.text + "\"",
		Button b => " interactable=" + b.interactable,
		LineRenderer l => " points=" + l.positionCount,
		PolygonCollider2D p => " collider=" + p.points.Length,
		Rigidbody2D r => " gravity=" + r.gravityScale,
		SpriteRenderer s => " sprite=" + (s.sprite ? s.sprite.name : ""),
		_ => ""
	};
}
