/*
 * Puts one AI car on a hand-built waypoint loop, with no mission scene, and checks its steering
 * limit, its swerve for a layer-8 body ahead, the turn of a car that has not moved, its push on
 * the player car and its answers to FinishTime and stopCar. Each test starts from SceneTest's
 * cleared engine, builds spheres with the Scenes helpers and advances frames with Step or Run.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class AICarTests : SceneTest {
	/// <summary>
	/// Marks the first point as start, so the first frame's Awake sets WayPoint.start, and links
	/// the last point back to the first.
	/// </summary>
	static WayPoint[] Route(params Vector3[] points) {
		WayPoint[] route = points.Select(p => Scenes.Sphere("waypoint", p, 3, true, null).AddComponent<WayPoint>()).ToArray();
		for (int i = 0; i < route.Length; i++) route[i].next = route[(i + 1) % route.Length];
		route[0].isStart = true;
		return route;
	}

	static float Steer(AI_Script ai) => ai.frontLeftWheel.localEulerAngles.y;

	[Fact]
	public void CarDrivesToItsWaypointWithClampedSteeringAndMovesOnToTheNext() {
		Scenes.Sphere("ground", new Vector3(0, -100000, 0), 100000, false, null);
		WayPoint[] route = Route(new Vector3(3, 0, 20), new Vector3(-40, 0, 30), new Vector3(0, 0, -40));
		AI_Script ai = Scenes.AICar(new Vector3(0, 0.3f, 0), 100);
		float least = 0;
		// Runs at most 500 frames, or 10 s, until the car's waypoint becomes the second point;
		// both front wheels must share one steering angle within ±25 degrees.
		for (int frame = 0; frame < 500 && Scenes.ActiveWayPoint(ai) != route[1]; frame++) {
			Scenes.Step();
			Assert.InRange(Steer(ai), -25, 25);
			Assert.Equal(Steer(ai), ai.frontRightWheel.localEulerAngles.y);
			least = System.Math.Min(Steer(ai), least);
		}
		Assert.Equal(route[1], Scenes.ActiveWayPoint(ai));
		Assert.True(ai.transform.position.z > 15);
		Assert.Equal(-25, least);
	}

	[Fact]
	public void BodyAheadOnLayer8FlipsTheTargetOncePerWaypoint() {
		Route(new Vector3(10, 0, 30), new Vector3(10, 0, 60));
		AI_Script ai = Scenes.AICar(new Vector3(10, 0.3f, 0), 100);
		Scenes.Step();
		Assert.Equal(0, Steer(ai));
		// Placed at z = 20, straight between the car and the first waypoint at z = 30.
		Scenes.Sphere("Body", new Vector3(10, 0.5f, 20), 1.5f, false, null).layer = 8;
		Scenes.Step();
		for (int frame = 0; frame < 5; frame++) {
			Scenes.Step();
			Assert.Equal(-25, Steer(ai));
		}
	}

	[Theory]
	[InlineData(20, 1, 0)]
	[InlineData(5, 0, -1)]
	public void StoppedCarIsTurnedAfter3sOnceAWaypointIsReached(float x, float forwardX, float forwardZ) {
		// The expected headings follow WayPoint.CalculateTargetPosition from the car's spot. With
		// x = 20 the second point is 20 away and is itself the target, giving +x. With x = 5 it is
		// under 10 away, so the target is the next point at z = -20, giving -z.
		Route(new Vector3(0, 0.3f, 0), new Vector3(x, 0, 0), new Vector3(0, 0, -20));
		AI_Script ai = Scenes.AICar(new Vector3(0, 0.3f, 0), 100);
		Scenes.Run(2.9f);
		Assert.Equal(1, ai.transform.forward.z, 3);
		Scenes.Run(0.2f);
		Assert.Equal(forwardX, ai.transform.forward.x, 3);
		Assert.Equal(forwardZ, ai.transform.forward.z, 3);
	}

	[Theory]
	[InlineData(1, 8)]
	[InlineData(-1, -10)]
	public void PlayerCarHitByTheFrontColliderIsPushedAside(float side, float pushX) {
		Route(new Vector3(0, 0, 50));
		AI_Script ai = Scenes.AICar(Vector3.zero, 100);
		GameObject player = Scenes.Sphere("PlayerCar", new Vector3(side * 10, 0, 0), 1, false, null);
		player.AddComponent<Rigidbody>().velocity = new Vector3(0, 0, 3);
		Scenes.Sphere("FL_Collider", new Vector3(side * 10, 0, 1.5f), 0.5f, false, player.transform);
		ai.gameObject.SendMessage("getPlayerCar", player);
		Scenes.Step();
		player.transform.position = new Vector3(side * 1.2f, 0, -1.5f);
		player.rigidbody.velocity = new Vector3(0, 0, 3);
		Scenes.Step();
		Assert.Equal(new Vector3(pushX, 0, 8), player.rigidbody.velocity);
	}

	[Fact]
	public void FinishTimeAndStopCarAnswerOtherScripts() {
		Route(new Vector3(0, 0, 50));
		AI_Script ai = Scenes.AICar(Vector3.zero, 100);
		ai.rigidbody.velocity = new Vector3(0, 0, 5);
		Scenes.Step();
		ai.gameObject.SendMessage("FinishTime");
		Assert.Equal(Time.time - 1, AI_Script.RaceFinishTime);
		ai.gameObject.SendMessage("stopCar");
		Assert.Equal(Vector3.zero, ai.rigidbody.velocity);
		Assert.False(ai.rigidbody.useGravity);
	}
}
