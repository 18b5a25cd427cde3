/*
 * Builds the main menu on a cleared engine and checks its first-launch prefs and music, the play
 * button's press and release, the music and sound toggles and the double back press. SceneTest
 * resets every static that the stub engine and the tests share, since xUnit makes a new test-class
 * object for each test, and the assembly attribute keeps tests from running at once.
 */
using UnityEngine;
using Xunit;

// The engine stand-in is static, as Unity's is: one scene at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class SceneTest {
	protected SceneTest() {
		PlayerPrefs.DeleteAll();
		Time.timeScale = 1;
		Application.platform = RuntimePlatform.Android;
		Application.levelRequest = null;
		Application.quitRequested = false;
		Engine.Clear();
	}
}

public class MenuTests : SceneTest {
	MainMenu menu;

	/// <summary>
	/// Built but not started, so each test's first Step runs the menu's Awake and Start.
	/// </summary>
	public MenuTests() { menu = Scenes.Menu(); }

	[Fact]
	public void FirstLaunchPlaysMusicAndLaterLaunchesFollowThePrefs() {
		Scenes.Step();
		Assert.Equal(1, PlayerPrefs.GetInt("first"));
		Assert.True(menu.audio.isPlaying);
		Assert.Equal("music on", menu.music.texture.name);

		PlayerPrefs.SetInt("MusicON", 1);
		PlayerPrefs.SetInt("Sound", 1);
		// The prefs survive the reload, since only DeleteAll in SceneTest clears them.
		Scenes.Load(0);
		Scenes.Step();
		menu = GameObject.Find("MainMenu").GetComponent<MainMenu>();
		Assert.False(menu.audio.isPlaying);
		Assert.Equal("music off", menu.music.texture.name);
		Assert.Equal("sound off", menu.sound.texture.name);
	}

	[Fact]
	public void PlayOpensLevelSelectionOnlyWhenReleasedOverIt() {
		Scenes.Step();
		// Inside play's inset, x 100 to 250 and y 300 to 380; the release at (10, 10) is outside
		// every button.
		Scenes.Touch(TouchPhase.Began, 150, 320);
		Assert.Equal("play pressed", menu.play.texture.name);
		Assert.Equal(1, menu.audio.oneShots);
		Scenes.Touch(TouchPhase.Ended, 10, 10);
		Assert.Equal("play", menu.play.texture.name);
		Assert.Equal(0, Application.loadedLevel);

		Input.nextTouches.Add(new Touch { phase = TouchPhase.Ended, position = new Vector2(150, 320) });
		// Engine.Frame is used rather than Step, so the request stays recorded instead of being
		// taken and loaded.
		Engine.Frame();
		Assert.Equal("LevelSelection", Application.levelRequest);
	}

	[Fact]
	public void MusicAndSoundTogglesFlipTheirPrefs() {
		Scenes.Step();
		// (150, 120) falls in the music inset at (100, 100), and (350, 120) in the sound inset at
		// (300, 100).
		Scenes.Tap(150, 120);
		Assert.Equal(1, PlayerPrefs.GetInt("MusicON"));
		Assert.False(menu.audio.isPlaying);
		Assert.Equal("music off", menu.music.texture.name);
		Scenes.Tap(150, 120);
		Assert.Equal(0, PlayerPrefs.GetInt("MusicON"));
		Assert.True(menu.audio.isPlaying);
		Assert.Equal("music on", menu.music.texture.name);

		Scenes.Tap(350, 120);
		Assert.Equal(1, PlayerPrefs.GetInt("Sound"));
		Assert.Equal("sound off", menu.sound.texture.name);
		Scenes.Tap(350, 120);
		Assert.Equal(0, PlayerPrefs.GetInt("Sound"));
		Assert.Equal("sound on", menu.sound.texture.name);
	}

	[Theory]
	[InlineData(RuntimePlatform.Android, true)]
	[InlineData(RuntimePlatform.LinuxPlayer, false)]
	public void BackPressedAgainAfterAPauseQuitsOnAndroid(RuntimePlatform platform, bool quits) {
		Application.platform = platform;
		Scenes.Step();
		Input.nextKeys.Add(KeyCode.Escape);
		Scenes.Step();
		Assert.False(Application.quitRequested);
		Scenes.Run(0.4f);
		Input.nextKeys.Add(KeyCode.Escape);
		Scenes.Step();
		Assert.Equal(quits, Application.quitRequested);
		Assert.Equal(quits, MainMenu.menu_back_press);
	}
}
