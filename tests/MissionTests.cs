/*
 * Drives the mission scene through a simulated harness and checks how the game reacts. Each test
 * first writes the level and sound preferences, loads scene 1 and steps one frame. It then
 * advances time, taps, touches or reaches checkpoints. Assertions read the GameManager's timer,
 * panels and saved MissionClear value, plus the GameOver panel's textures, audio, ad count and
 * time scale. WinMission builds on StartMission by clearing level 0 with two checkpoints.
 */
using UnityEngine;
using Xunit;

public class MissionTests : SceneTest {
	GameManager manager;

	/// <summary>
	/// Preferences are written before the load so the scene reads them when it starts.
	/// </summary>
	void StartMission(int level, int sound = 0) {
		PlayerPrefs.SetInt("level", level);
		PlayerPrefs.SetInt("Sound", sound);
		Scenes.Load(1);
		Scenes.Step();
	}

	[Fact]
	public void MissionShowsItsInstructionThenCountsDownFromTheFirstTapToFailure() {
		StartMission(0);
		manager = GameObject.Find("GameManager").GetComponent<GameManager>();
		Assert.True(manager.missions[0].active);
		Assert.False(manager.missions[1].active);
		Assert.True(manager.Inst[0].active);
		Assert.False(manager.tap.active);

		// About 5 seconds pass the instruction; the timer then holds its full limit until the
		// first tap.
		Scenes.Run(5.02f);
		Assert.False(manager.Inst[0].active);
		Assert.True(manager.tap.active && manager.miniMap.activeInHierarchy && manager.timer.active);
		Assert.Equal("TIME  01 : 30", manager.timer.text);
		Scenes.Run(1);
		Assert.Equal("TIME  01 : 30", manager.timer.text);

		Scenes.Tap(10, 10);
		Assert.False(manager.tap.active);
		// After the tap, 90 more seconds run the clock to zero, which shows failure and saves no
		// MissionClear.
		Scenes.Run(30);
		Assert.Equal("TIME  00 : 59", manager.timer.text);
		Scenes.Run(60);
		Assert.Equal("TIME  00 : 00", manager.timer.text);
		Assert.True(manager.taskFail.activeInHierarchy);
		Assert.False(manager.taskComp.activeInHierarchy);
		Assert.Equal(0, PlayerPrefs.GetInt("MissionClear"));
	}

	[Theory]
	[InlineData(0, "TIME  01 : 30", 2)]
	[InlineData(1, "TIME  02 : 10", 2)]
	[InlineData(2, "TIME  02 : 00", 3)]
	[InlineData(3, "TIME  02 : 00", 3)]
	[InlineData(4, "TIME  02 : 50", 5)]
	[InlineData(5, "TIME  03 : 00", 5)]
	[InlineData(6, "TIME  03 : 40", 6)]
	[InlineData(7, "TIME  04 : 00", 6)]
	[InlineData(8, "TIME  04 : 00", 7)]
	[InlineData(9, "TIME  04 : 12", 7)]
	public void EachMissionHasItsTimeLimitAndIsWonAtItsCheckpointCount(int level, string time, int checkpoints) {
		StartMission(level);
		Scenes.Run(5.02f);
		manager = GameObject.Find("GameManager").GetComponent<GameManager>();
		Assert.Equal(time, manager.timer.text);
		// One checkpoint short of the count leaves checkPoint at count-1 and no completion; level
		// 4 takes four here, then the fifth completes and saves 5.
		for (int i = 1; i < checkpoints; i++) Scenes.ReachCheckpoint();
		Assert.Equal(checkpoints - 1, GameManager.checkPoint);
		Assert.False(manager.taskComp.activeInHierarchy);
		Scenes.ReachCheckpoint();
		Assert.True(manager.taskComp.activeInHierarchy);
		Assert.Equal(level + 1, PlayerPrefs.GetInt("MissionClear"));
	}

	[Fact]
	public void ALevelOutsideTheMissionsLeavesTheTimerStopped() {
		// Level 10 has no inline case above, and the timer text stays empty even after a tap.
		StartMission(10);
		Scenes.Run(6);
		Scenes.Tap(10, 10);
		Scenes.Run(1);
		Assert.Equal("", GameObject.Find("timer").GetComponent<GUIText>().text);
	}

	GameOver WinMission(int sound) {
		StartMission(0, sound);
		Scenes.Run(5.02f);
		Scenes.ReachCheckpoint();
		Scenes.ReachCheckpoint();
		// The extra frame lets the shown taskComp panel start its sound and ad.
		Scenes.Step();
		return GameObject.Find("taskComp").GetComponent<GameOver>();
	}

	[Theory]
	[InlineData(0, true)]
	[InlineData(1, false)]
	public void GameOverPlaysItsSoundShowsAnAdAndSlowsTime(int sound, bool plays) {
		GameOver over = WinMission(sound);
		Assert.Equal(plays, over.audio.isPlaying);
		Assert.Equal(1, GameObject.Find("LeadBoltAd").GetComponent<LeadBoltAd>().adsShown);
		// The time scale is still 1 at 2.4 seconds but drops to 0.001 by 2.5.
		Scenes.Run(2.4f);
		Assert.Equal(1, Time.timeScale);
		Scenes.Run(0.1f);
		Assert.Equal(0.001f, Time.timeScale);
	}

	[Fact]
	public void ReplayRestoresTimeAndReloadsTheLevel() {
		GameOver over = WinMission(0);
		Scenes.Run(3);
		Scenes.Touch(TouchPhase.Began, 150, 120);
		Assert.Equal("replay pressed", over.rePlay.texture.name);
		Assert.Equal(1, over.audio.oneShots);
		// Releasing on replay restores time and reloads level 1, which removes taskComp and clears
		// is_game_over.
		Scenes.Touch(TouchPhase.Ended, 150, 120);
		Assert.Equal(1, Time.timeScale);
		Assert.Equal(1, Application.loadedLevel);
		Assert.Null(GameObject.Find("taskComp"));
		Assert.False(GameManager.is_game_over);
	}

	[Fact]
	public void QuitOpensLevelSelectionAndAnyReleaseRestoresBothTextures() {
		GameOver over = WinMission(1);
		Scenes.Run(3);
		Scenes.Touch(TouchPhase.Began, 350, 120);
		Assert.Equal("quit pressed", over.quit.texture.name);
		Assert.Equal(0, over.audio.oneShots);
		// A release away from both buttons only restores textures; the queued release on quit
		// below then loads LevelSelection.
		Scenes.Touch(TouchPhase.Ended, 10, 10);
		Assert.Equal("quit", over.quit.texture.name);
		Assert.Equal("replay", over.rePlay.texture.name);

		Input.nextTouches.Add(new Touch { phase = TouchPhase.Ended, position = new Vector2(350, 120) });
		Engine.Frame();
		Assert.Equal(1, Time.timeScale);
		Assert.Equal("LevelSelection", Application.levelRequest);
	}
}
