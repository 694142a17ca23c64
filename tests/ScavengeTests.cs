/*
 * Drives a fresh scene through typed commands and checks walking, running trails, turning,
 * blocking and pausing, crate pushing and breaking, the collisions achievement, the tuning panel's
 * pause, sliders, save and load, the sandbox button, the game camera toggle and the destroy
 * events. PlayerPrefs and Time are never reset, so counts such as Collisions are read relative to
 * their value at the start of a test. Speed measures the distance covered in 60 frames of 1/60 s,
 * so it reads as units per second.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine's state is static, as in Unity: the tests of this one class run one at a time.
public class ScavengeTests
{
	/// <summary>
	/// xUnit builds a new instance for each test, so each test starts from a newly built scene.
	/// </summary>
	private readonly ScavengeScene _scene = new ScavengeScene();

	private void Run(params string[] commands) {
		foreach (string command in commands) _scene.Run(command);
	}

	private Vector3 Position { get { return _scene.Player.transform.position; } }
	private bool Running { get { return _scene.Player.GetComponent<Animator>().GetBool("running"); } }

	/// <summary>How far the player goes in one second with the joystick held as it is.</summary>
	private float Speed() {
		Vector3 start = Position;
		Run("frames 60");
		return Vector3.Distance(start, Position);
	}

	[Fact]
	public void WalkingMovesAlongTheFacingAtWalkSpeedUntilReleased() {
		// A 60-frame wait lets the turn settle, and 30 frames after the drag let the speed settle
		// before Speed measures it.
		Run("turn 45", "frames 60", "drag 0 16", "frames 30");
		Assert.True(Running);
		Vector3 start = Position;
		Assert.InRange(Speed(), 4.9f, 5.1f);
		// At 90 degrees Transform.forward is (sin 90, 0, cos 90) = (1, 0, 0), so the whole
		// distance shows up in x.
		Assert.InRange(Position.x - start.x, 4.9f, 5.1f);
		Run("release", "frames 60");
		Assert.False(Running);
		// The speed must be zero to three decimal places.
		Assert.Equal(0, Speed(), 3);
	}

	[Fact]
	public void RunningWithoutTheLimitShowsTheTrailsOnEveryRun() {
		// The 400 frames let the speed settle before the one-second measure; the second run checks
		// that the trails start again after a release.
		Run("limit off on", "drag 0 16", "frames 400");
		Assert.InRange(Speed(), 8f, 10f);
		Assert.True(_scene.RunTrail.isPlaying);
		Run("release", "frames 60");
		Assert.False(_scene.RunTrail.isPlaying);
		Run("drag 0 16", "frames 400");
		Assert.True(_scene.RunTrail.isPlaying);
	}

	[Fact]
	public void TurningFollowsTheDragTimesTheSensitivitySmoothly() {
		Run("turn 45", "frames 1");
		// After one frame, the angle has begun to move but is still short of its target.
		Assert.InRange(_scene.Player.transform.eulerAngles.y, 0.1f, 45f);
		Run("frames 60");
		// Another second settles it at 90, which matches 45 times the default rotation sensitivity
		// of 2.
		Assert.Equal(90f, _scene.Player.transform.eulerAngles.y, 0);
	}

	[Fact]
	public void ABlockOrThePauseMenuStopsAllMovement() {
		Run("block on", "drag 0 16");
		Assert.Equal(0, Speed(), 3);
		Run("block off", "pause", "drag 0 16");
		Assert.Equal(0, Speed(), 3);
	}

	[Fact]
	public void PushingImpelsAndBreaksTheCrateWithEffectAndSound() {
		Rigidbody crate = _scene.Crate.GetComponent<Rigidbody>();
		Run("hit");
		// Even with pushing enabled, a kinematic crate must keep a zero velocity.
		crate.isKinematic = true;
		Run("limit on on", "hit");
		Assert.Equal(0, crate.velocity.magnitude);
		crate.isKinematic = false;
		// This is read first because the count carries over from earlier tests in the static
		// PlayerPrefs.
		int collisions = PlayerPrefs.GetInt("Collisions");
		StringWriter output = new StringWriter();
		// Console output is captured to catch the stub's "[sound]" line.
		Console.SetOut(output);
		Run("hit");
		// The unturned player's moveDirection is (0, 0, 1); with mass 1, AddForce turns the
		// impulse into a z velocity of 2.
		Assert.Equal(2, crate.velocity.z, 3);
		Assert.Contains("[sound] collision_", output.ToString());
		// A playing particle system parented to the camera is the collision effect.
		Assert.Contains(GameObject.live, go => go.transform.parent == _scene.Camera.transform && go.GetComponent<ParticleSystem>().isPlaying);
		// Gaps of 31 frames between hits let each one count. Three counted hits break the crate
		// and add three to Collisions.
		Run("frames 31", "hit", "frames 31", "hit");
		Assert.False(_scene.Crate);
		Assert.Equal(collisions + 3, PlayerPrefs.GetInt("Collisions"));
	}

	[Fact]
	public void TheAchievementUnlocksWhenItsStatReachesTheGoal() {
		// Starting from 1335, the first hit gives 1336 without unlocking, and the second gives
		// 1337 and unlocks, so the goal lies at 1337.
		PlayerPrefs.SetInt("ACH_KAMIKAZE", 0);
		PlayerPrefs.SetInt("Collisions", 1335);
		Run("limit on on", "hit", "frames 31");
		Assert.Equal(0, PlayerPrefs.GetInt("ACH_KAMIKAZE"));
		Run("hit");
		Assert.Equal(1, PlayerPrefs.GetInt("ACH_KAMIKAZE"));
	}

	[Fact]
	public void TheTuningPanelPausesAndItsSpeedsApplyOnClose() {
		Run("panel");
		Assert.True(_scene.GameFlow.Paused);
		Assert.False(UnityEngine.EventSystems.EventSystem.current.enabled);
		// Each label must match the text of the label drawn just before its slider.
		Run("slide Camera distance 3", "slide Normal move speed (MF) 8", "frames 1");
		Assert.Equal(3, Vector3.Distance(_scene.Camera.transform.position, Position), 3);
		// The camera ends up 3 units from the player and behind it along z.
		Assert.True(_scene.Camera.transform.position.z < Position.z);
		Run("click Close", "frames 1");
		Assert.False(_scene.GameFlow.Paused);
		Assert.True(UnityEngine.EventSystems.EventSystem.current.enabled);
		Run("drag 0 16", "frames 30");
		Assert.InRange(Speed(), 7.9f, 8.1f);
	}

	[Fact]
	public void LoadBringsBackWhatWasSavedAndKeepsWhatWasNot() {
		// Loading before any save in this test leaves the field of view at its default of 60.
		Run("panel", "click Load", "frames 1");
		Assert.Equal(60, _scene.Camera.fieldOfView);
		// 70 is applied but not saved, so the next Load brings back 40.
		Run("slide Field of view 40", "click Save", "frames 1", "slide Field of view 70", "frames 1");
		Assert.Equal(70, _scene.Camera.fieldOfView);
		Run("click Load", "frames 1");
		Assert.Equal(40, _scene.Camera.fieldOfView);
	}

	[Fact]
	public void TheSandboxButtonTogglesTheWatch() {
		Run("panel", "click Enable Sandbox", "frames 2");
		Assert.True(_scene.GameFlow.Watch.Sandboxed);
		Run("click Disable Sandbox", "frames 1");
		Assert.False(_scene.GameFlow.Watch.Sandboxed);
	}

	[Fact]
	public void TheGameCameraControllerIsSwitchedOffAndOn() {
		Run("gamecamera off");
		Assert.False(_scene.GameCameraController.activeSelf);
		Run("gamecamera on");
		Assert.True(_scene.GameCameraController.activeSelf);
	}

	[Fact]
	public void DestroyingRaisesOnDestroyAndANewGameFlowIsFound() {
		// The pause must work through the replacement flow, and destroying the player must raise
		// ScavengePlayer's onDestroy.
		UnityEngine.Object.Destroy(_scene.GameFlow.gameObject);
		_scene.AddGameFlow();
		Run("pause", "drag 0 16");
		Assert.Equal(0, Speed(), 3);
		bool raised = false;
		_scene.ScavengePlayer.onDestroy += () => raised = true;
		Run("destroy");
		Assert.True(raised);
	}
}
