// Does the Unity engine's part of starting the game: builds each scene's objects in code, sets the
// scripts' public fields as a scene would (blank placeholder textures and clips), feeds touches and
// keys, and advances frames of the stand-in engine in stubs/.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Scenes {
	/// <summary>
	/// Checkpoint count for each of the ten missions, by index: the spheres built for that mission
	/// and the number its instruction text names. Index 4, shown as Mission 5, gets five
	/// checkpoints at z = 40, 80, 120, 160 and 200.
	/// </summary>
	static readonly int[] checkpointsNeeded = { 2, 2, 3, 3, 5, 5, 6, 6, 7, 7 };
	/// <summary>
	/// One clip object, shared by the menu and both game-over screens as their button_click.
	/// </summary>
	static readonly AudioClip click = new AudioClip { name = "click" };

	/// <summary>One frame, then the level that a script asked for is built and started.</summary>
	public static void Step() {
		// A script that calls Application.LoadLevel during this frame only records a request. The
		// request is taken and cleared here so it is handled once, and the frame after Load runs
		// the new scene's Awake, Start and first updates.
		Engine.Frame();
		object request = Application.levelRequest;
		Application.levelRequest = null;
		if (request == null) return;
		// "LevelSelection" is not part of this code: the mission that PlayerPrefs "level" names stands in for it.
		Load(request is int index ? index : 1);
		Engine.Frame();
	}

	public static void Run(float seconds) {
		// Counts frames, not game seconds: 2.9 s gives round(2.9 / 0.02) = 145 steps whatever
		// Time.timeScale is, and each step's game time is 0.02 s times that scale.
		for (int i = 0; i < Math.Round(seconds / Engine.frameTime); i++) Step();
	}

	public static void Touch(TouchPhase phase, float x, float y) {
		// A queued touch is delivered by the next frame's Input.NextFrame, which also empties the
		// queue, so the touch lasts that one frame.
		Input.nextTouches.Add(new Touch { phase = phase, position = new Vector2(x, y) });
		Step();
	}

	public static void Tap(float x, float y) {
		// Two frames at one spot, the touch beginning in the first and ending in the second.
		Touch(TouchPhase.Began, x, y);
		Touch(TouchPhase.Ended, x, y);
	}

	/// <summary>The player's car moves into the next checkpoint that is shown.</summary>
	public static void ReachCheckpoint() {
		// Engine.objects keeps creation order, so this picks the first shown checkpoint that was
		// built. Moving the player car onto it lets the next frame's contact pass report the
		// overlap as a trigger entry; with no checkpoint shown, only a frame passes.
		GameObject next = Engine.objects.FirstOrDefault(o => o.activeInHierarchy && o.GetComponent<CheckPoint>() != null);
		if (next != null) GameObject.Find("PlayerCar").transform.position = next.transform.position;
		Step();
	}

	public static void Load(int level) {
		// Every object is dropped first, so nothing from the previous scene is stepped again;
		// level 0 is the menu and any other index builds the mission scene.
		Engine.Clear();
		Application.loadedLevel = level;
		if (level == 0) Menu(); else Mission();
	}

	public static MainMenu Menu() {
		// Each button gets a 150 by 80 inset from its x and y, so play spans x 100 to 250 and y
		// 300 to 380, and it starts on the first texture of its pair.
		MainMenu menu = new GameObject("MainMenu").AddComponent<MainMenu>();
		menu.gameObject.AddComponent<AudioSource>();
		menu.playSelectors = Textures("play", "play pressed");
		menu.musicSelectors = Textures("music on", "music off");
		menu.soundSelectors = Textures("sound on", "sound off");
		menu.play = Button("play", 100, 300, menu.playSelectors);
		menu.music = Button("music", 100, 100, menu.musicSelectors);
		menu.sound = Button("sound", 300, 100, menu.soundSelectors);
		menu.button_click = click;
		return menu;
	}

	public static GameManager Mission() {
		// All ten missions are built at once, each checkpoint a trigger child of its mission
		// object, so hiding the mission hides its checkpoints. The HUD objects, the tap button and
		// both game-over screens start hidden, and the timer shows only while its parent TextGUI
		// is active.
		GameManager manager = new GameObject("GameManager").AddComponent<GameManager>();
		manager.missions = new GameObject[10];
		manager.Inst = new GUIText[10];
		for (int i = 0; i < 10; i++) {
			manager.missions[i] = new GameObject("mission " + i);
			for (int k = 0; k < checkpointsNeeded[i]; k++)
				Sphere("checkpoint " + k, new Vector3(30, 0, 40 * (k + 1)), 3, true, manager.missions[i].transform).AddComponent<CheckPoint>();
			manager.Inst[i] = Text("instruction " + i, $"Mission {i + 1}: reach {checkpointsNeeded[i]} checkpoints in time", null);
		}
		manager.tap = Button("tap", 0, 0, Textures("tap to start"));
		manager.tap.gameObject.SetActive(false);
		manager.texture1 = Hud("texture1");
		manager.TextGUI = Hud("TextGUI");
		manager.pauseGUI = Hud("pauseGUI");
		manager.miniMap = Hud("miniMap");
		manager.timer = Text("timer", "", manager.TextGUI.transform);
		manager.taskFail = GameOverScreen("taskFail");
		manager.taskComp = GameOverScreen("taskComp");
		new GameObject("LeadBoltAd").AddComponent<LeadBoltAd>();

		// A sphere of radius 100000 centred 100000 below the origin, so its top sits at y = 0 and
		// is close to flat around the route.
		Sphere("ground", new Vector3(0, -100000, 0), 100000, false, null);
		// Tagged so CheckPoint counts it, and given a rigidbody so the stub's contact pass reports
		// its overlaps; the front collider child has no body of its own, so it moves with the
		// player car and counts as part of it.
		GameObject player = Sphere("PlayerCar", new Vector3(-10, 1, 0), 1, false, null);
		player.tag = "Player";
		player.AddComponent<Rigidbody>();
		Sphere("FL_Collider", new Vector3(-10, 1, 1.5f), 0.5f, false, player.transform);
		// Three trigger waypoints at z = 50, 100 and 150, each pointing to the next and the last
		// back to the first; isStart is set before the first frame's Awake, so WayPoint.start
		// becomes waypoint 1.
		WayPoint[] route = Enumerable.Range(1, 3).Select(k => Sphere("waypoint " + k, new Vector3(0, 0, 50 * k), 3, true, null).AddComponent<WayPoint>()).ToArray();
		for (int k = 0; k < 3; k++) route[k].next = route[(k + 1) % 3];
		route[0].isStart = true;
		// A layer-8 obstacle on the route at z = 120, as in the obstacle test of AICarTests.
		Sphere("Body", new Vector3(0, 0.5f, 120), 1.5f, false, null).layer = 8;
		// The player object is sent to every component of the AI car before any frame has run, and
		// so before its Awake and Start.
		AICar(new Vector3(0, 0.3f, 0), 100).gameObject.SendMessage("getPlayerCar", player);
		return manager;
	}

	/// <summary>A car body with four wheel colliders, on the route that starts at WayPoint.start.</summary>
	public static AI_Script AICar(Vector3 position, float mass) {
		// The wheels are children without rigidbodies, so the stub's Collider.body gives them the
		// car's body and the contact pass skips their overlaps with the car itself; their offsets
		// are ±1 across and ±1.5 along z.
		GameObject car = Sphere("AICar", position, 1, false, null);
		car.AddComponent<Rigidbody>().mass = mass;
		AI_Script ai = car.AddComponent<AI_Script>();
		ai.frontLeftWheel = Sphere("wheel FL", position + new Vector3(-1, 0, 1.5f), 0.5f, false, car.transform).transform;
		ai.frontRightWheel = Sphere("wheel FR", position + new Vector3(1, 0, 1.5f), 0.5f, false, car.transform).transform;
		ai.backLeftWheel = Sphere("wheel BL", position + new Vector3(-1, 0, -1.5f), 0.5f, false, car.transform).transform;
		ai.backRightWheel = Sphere("wheel BR", position + new Vector3(1, 0, -1.5f), 0.5f, false, car.transform).transform;
		return ai;
	}

	/// <summary>
	/// Position is set before parent, and the Transform.parent setter keeps the world position, so
	/// position is in world coordinates whether or not a parent is given.
	/// </summary>
	public static GameObject Sphere(string name, Vector3 position, float radius, bool isTrigger, Transform parent) {
		GameObject o = new GameObject(name);
		o.transform.position = position;
		o.transform.parent = parent;
		Collider c = o.AddComponent<Collider>();
		c.radius = radius;
		c.isTrigger = isTrigger;
		return o;
	}

	/// <summary>
	/// The buttons are children of the screen and the screen starts inactive, so GameObject.Find on
	/// its name, as Show uses, returns null until something activates the screen.
	/// </summary>
	static GameObject GameOverScreen(string name) {
		GameObject screen = new GameObject(name);
		screen.AddComponent<AudioSource>();
		GameOver over = screen.AddComponent<GameOver>();
		over.rePlaySelectors = Textures("replay", "replay pressed");
		over.quitSelectors = Textures("quit", "quit pressed");
		over.rePlay = Button(name + " replay", 100, 100, over.rePlaySelectors, screen.transform);
		over.quit = Button(name + " quit", 300, 100, over.quitSelectors, screen.transform);
		over.button_click = click;
		screen.SetActive(false);
		return screen;
	}

	static GameObject Hud(string name) {
		GameObject o = new GameObject(name);
		o.SetActive(false);
		return o;
	}

	/// <summary>
	/// Hit tests use Rect.Contains on the inset, which includes the left and bottom edges and
	/// excludes the right and top ones.
	/// </summary>
	static GUITexture Button(string name, float x, float y, Texture2D[] selectors, Transform parent = null) {
		GUITexture button = new GameObject(name).AddComponent<GUITexture>();
		button.transform.parent = parent;
		button.pixelInset = new Rect(x, y, 150, 80);
		button.texture = selectors[0];
		return button;
	}

	static GUIText Text(string name, string text, Transform parent) {
		GUIText t = new GameObject(name).AddComponent<GUIText>();
		t.transform.parent = parent;
		t.text = text;
		return t;
	}

	static Texture2D[] Textures(params string[] names) => names.Select(n => new Texture2D { name = n }).ToArray();

	/// <summary>AI_Script's private active waypoint, as an inspector shows it.</summary>
	public static WayPoint ActiveWayPoint(AI_Script ai) =>
		(WayPoint)typeof(AI_Script).GetField("activeWayPoint", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ai);
}

static class Program {
	const string usage = "commands: touch X Y | press X Y | release X Y | back | wait S | level N | checkpoint | bump | stop | quit";

	/// <summary>
	/// The platform is set before the menu's first frame, and Load followed by Step runs the menu's
	/// Awake and Start before the first listing. The loop ends when a script or the quit command
	/// sets quitRequested, or when input ends.
	/// </summary>
	static void Main() {
		Application.platform = RuntimePlatform.Android;
		Scenes.Load(0);
		Scenes.Step();
		Console.WriteLine(usage);
		Show();
		string line;
		while (!Application.quitRequested && (line = Console.ReadLine()) != null) {
			// Empty entries are dropped, so a blank line gives no words, matches no case and
			// prints the usage.
			string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			bool done;
			// A number that fails to parse, or a missing argument, prints the usage instead of
			// ending the program; other exceptions still propagate.
			try { done = Do(w); } catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException) { done = false; }
			if (done) Show(); else Console.WriteLine(usage);
		}
	}

	static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

	static bool Do(string[] w) {
		// Both cars are looked up before the switch so the when guards can turn down car commands
		// in a scene without those cars, such as the menu.
		GameObject player = GameObject.Find("PlayerCar"), ai = GameObject.Find("AICar");
		switch (w.Length == 0 ? "" : w[0]) {
			case "touch": Scenes.Tap(Number(w[1]), Number(w[2])); break;
			case "press": Scenes.Touch(TouchPhase.Began, Number(w[1]), Number(w[2])); break;
			case "release": Scenes.Touch(TouchPhase.Ended, Number(w[1]), Number(w[2])); break;
			case "back": Input.nextKeys.Add(KeyCode.Escape); Scenes.Step(); break;
			case "wait": Scenes.Run(Number(w[1])); break;
			// Only stores the pref and runs no frame; Show names the mission from this pref.
			case "level": PlayerPrefs.SetInt("level", int.Parse(w[1])); break;
			case "quit": Application.quitRequested = true; return true;
			case "checkpoint" when player != null: Scenes.ReachCheckpoint(); break;
			case "bump" when player != null && ai != null:
				// One across and 1.5 behind the AI car's centre, in world axes. That is about 1.80
				// from the centre, under the radius sum of 2, so the next frame reports a
				// collision.
				player.transform.position = ai.transform.position + new Vector3(-1, 0, -1.5f);
				Scenes.Step();
				break;
			case "stop" when ai != null: ai.SendMessage("FinishTime"); ai.SendMessage("stopCar"); break;
			default: return false;
		}
		return true;
	}

	static void Show() {
		// The mission number comes from the level pref, not from the loaded level index.
		Console.WriteLine($"scene: {(Application.loadedLevel == 0 ? "main menu" : "mission " + PlayerPrefs.GetInt("level"))}, time scale {Time.timeScale}");
		foreach (GameObject o in Engine.objects.Where(o => o.activeInHierarchy)) {
			if (o.GetComponent<GUITexture>() is GUITexture t) Console.WriteLine($"  {o.name}: {t.texture.name}");
			if (o.GetComponent<GUIText>() is GUIText g) Console.WriteLine($"  {o.name}: \"{g.text}\"");
		}
		Console.WriteLine("  prefs: " + string.Join(", ", new[] { "first", "MusicON", "Sound", "level", "MissionClear" }.Select(k => $"{k} {PlayerPrefs.GetInt(k)}")));
		if (GameObject.Find("MainMenu") is GameObject menu)
			Console.WriteLine("  music " + (menu.GetComponent<AudioSource>().isPlaying ? "playing" : "stopped"));
		if (Application.quitRequested) Console.WriteLine($"  application quit, menu_back_press {MainMenu.menu_back_press}");
		foreach (string screen in new[] { "taskFail", "taskComp" })
			if (GameObject.Find(screen) != null) Console.WriteLine($"  {screen} shown");
		if (GameObject.Find("AICar") is GameObject car) {
			AI_Script ai = car.GetComponent<AI_Script>();
			Console.WriteLine($"  AI car at {car.transform.position}, speed {car.rigidbody.velocity.magnitude:0.0}, waypoint {Scenes.ActiveWayPoint(ai)?.name}, RaceFinishTime {AI_Script.RaceFinishTime:0.00}");
			Console.WriteLine($"  player car velocity {ai.PlayerCar.rigidbody.velocity}, ads shown {GameObject.Find("LeadBoltAd").GetComponent<LeadBoltAd>().adsShown}");
		}
	}
}
