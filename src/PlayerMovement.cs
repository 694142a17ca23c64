/*
 * Moves a CharacterController from joystick and rotation-drag events raised by InputController.
 * The drag handlers only set TargetDirection and TargetRotation. Update smooths the direction each
 * frame, and DoMove turns it into SimpleMove velocity and a smoothed yaw while switching the
 * running animation and smoke trails. When pushing is enabled, hits on non-kinematic rigidbodies
 * push them and can play a pooled particle effect, a sound, a hit and achievement progress. An
 * IMGUI tuning panel opened by OpenGUI edits speeds, sensitivities, smoothing and camera values
 * live, and can save and load them through PlayerPrefs. Start must run first, because it caches
 * the camera, creates the pooled effects and builds MainSpeed and RunSpeed.
 */
using Assets.Scripts.Gameplay.Scavenge.Inputs;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions.Must;
using UnityEngine.EventSystems;
using UnityStandardAssets.CrossPlatformInput;

public class PlayerMovement : MonoBehaviour
{
	private const string COLLISIONS_RECORD = "collisions";
	[SerializeField] private bool _limitSpeed = true;
	[SerializeField] private float _forwardMoveSpeed = 10f;
	[SerializeField] private float _backMoveSpeed = 5f;
	[SerializeField] private float _sideMoveSpeed = 4f;
	[SerializeField] private GameObject _gameCameraController;
	[SerializeField] private bool _pushEnabled = false;
	[SerializeField] private float _pushPower = 2.0F;
	[SerializeField] private float _acceleration = 5.0F;

	[SerializeField] private ParticleSystem _collisionEffect;
	/// <summary>
	/// Compared against Random.Range(0, 100), whose integer maximum is exclusive, so 100 gives an
	/// effect on every eligible hit and 0 never gives one.
	/// </summary>
	[SerializeField] private int _chanceToCollideWithEffect = 100;
	// wait for some time till we can play effect again, do not spam to much
	[SerializeField] private float _collisionEffectTimeout = 0.50f;
	/// <summary>
	/// Each spawn picks x and y separately between the Min and Max values, and z is always zero.
	/// </summary>
	[SerializeField] private Vector3 _collisionEffectOffSetMin = new Vector3(-0.50f, 1.80f, 0.00F);
	[SerializeField] private Vector3 _collisionEffectOffSetMax = new Vector3(+0.50f, 2.20f, 0.00F);
	
	[SerializeField] private ParticleSystem _currentRunTrail1;
	[SerializeField] private ParticleSystem _currentRunTrail2;
	[SerializeField] private Animator animator;
	[SerializeField] private CharacterController characterController;

	[SerializeField]
	private float directionSmoothTime = 0.1f;
	/// <summary>
	/// SmoothDamp state carried between frames; it has to stay a field so the smoothing keeps its
	/// momentum.
	/// </summary>
	Vector2 directionVelocity = Vector2.zero;
	[SerializeField]
	private float rotationSmoothTime = 0.2f;

	private float _nextCollisionEffectTime;
	private bool _blocked;
	private float _currentMoveSpeed;
	private float _currentStrafeSpeed;

	//For third person
	private float rotationVelocity;
	/// <summary>
	/// Derived in Start from the rotation setting divided by 8, so a setting of 4 gives 0.5 per
	/// drag unit.
	/// </summary>
	private float joysticSensitivity;
	private float rotationSensitivity;
	private float cameraDistance;
	private float cameraRotation;
	private float fieldOfView;

	private Camera _cam;
	private GameFlow _gameFlow;
	private GameObject _currentRunTrail1GameObject;
	private GameObject _currentRunTrail2GameObject;

	/// <summary>
	/// Holds the two instances created in Start. Each effect is dequeued, played and enqueued
	/// again, so the pool is reused round-robin and stays at two.
	/// </summary>
	private Queue<ParticleSystem> _collisionEffectQueue = new Queue<ParticleSystem>(2);
	private EventSystem eventSystem;

	/// <summary>
	/// Looks up the controller on first use and clears the cache when it is destroyed, so the next
	/// access finds the new one.
	/// </summary>
	private GameFlow GameFlow {
		get {
			if (!_gameFlow) {
				_gameFlow = GlobalTools.GetController<GameFlow>();
				_gameFlow.onDestroy += () => _gameFlow = null;
			}
			return _gameFlow;
		}
	}
	private float TargetRotation { get; set; }//Rotation is in y \/
	private float CurrentRotation { get; set; }
	private Vector2 TargetDirection { get; set; }//Direction - x,y in the viewable field analoges x-axis and y-axis
	private Vector2 CurrentDirection { get; set; }
	/// <summary>
	/// x is the strafe speed and y the forward speed. MainSpeed is (side, back) and RunSpeed is
	/// (side, forward).
	/// </summary>
	private Vector2 Speed { get; set; }
	private Vector2 MainSpeed { get; set; }
	private Vector2 RunSpeed { get; set; }

	/// <summary>
	/// Caps the magnitude of TargetDirection. Update divides by it, so the smoothed
	/// CurrentDirection has a length of at most 1.
	/// </summary>
	private float joysticClamp = 4f;
	private Vector2 speedVelocity = Vector2.zero;

	void Start() {
		_cam = Camera.main;
		// The starting player-to-camera distance becomes the panel's initial camera distance.
		cameraDistance = Vector3.Distance(_cam.transform.position, transform.position);
		fieldOfView = _cam.fieldOfView;
		cameraRotation = _cam.transform.eulerAngles.x;
		_currentRunTrail1GameObject = _currentRunTrail1.gameObject;
		_currentRunTrail2GameObject = _currentRunTrail2.gameObject;

		_collisionEffectQueue.Enqueue(Instantiate(_collisionEffect));
		_collisionEffectQueue.Enqueue(Instantiate(_collisionEffect));

		InputController.OnJoysticDrag += Joystic_onDrag;
		InputController.OnJoysticEndDrag += Joystic_onEndDrag;
		InputController.OnRotationDrag += InputController_OnRotationDrag;

		Speed = Vector2.zero;
		// The normal speed uses the back speed as its forward part. With the defaults, MainSpeed
		// is (4, 5) and RunSpeed is (4, 10).
		MainSpeed = new Vector2(_sideMoveSpeed, _backMoveSpeed);
		RunSpeed = new Vector2(_sideMoveSpeed, _forwardMoveSpeed);
		//Init rotation
		TargetRotation = CurrentRotation = transform.eulerAngles.y;
		joysticSensitivity = Settings.Data.ControlModeRotationSensitivity / 8f;
		rotationSensitivity = Settings.Data.ControlModeRotationSensitivity;
	}

	private void InputController_OnRotationDrag(Vector2 target) {
		// Reads the setting directly rather than rotationSensitivity, so a value the panel writes
		// to Settings takes effect on the next drag.
		TargetRotation += target.x * Settings.Data.ControlModeRotationSensitivity;
	}

	private void Joystic_onEndDrag(Vector2 target) {
		// Only the target is zeroed; Update then eases CurrentDirection down to zero through
		// SmoothDamp.
		TargetDirection = Vector2.zero;
	}

	private void Joystic_onDrag(Vector2 target) {
		// Drag deltas add up instead of replacing the target. With a clamp of 4, a sum of (3, 3)
		// (length 4.24) is scaled to about (2.83, 2.83).
		TargetDirection = Vector2.ClampMagnitude(TargetDirection + target * joysticSensitivity, joysticClamp); //Умножение на чувствительность, ограничеие диапазоном [-4, 4]
	}

	// Update is called once per frame
	void Update() {
		// Player movement and rotation
		if (!_blocked && !GameFlow.Paused) {
			DoMove();
		} else {
			// Zeroing both while blocked or paused means no stale input resumes the motion when
			// play continues.
			CurrentDirection = TargetDirection = Vector2.zero;
		}

		// Runs after DoMove, so each frame moves with the previous frame's smoothed direction. For
		// example, a target of (0, 4) divided by the clamp of 4 eases toward (0, 1).
		CurrentDirection = Vector2.SmoothDamp(CurrentDirection, TargetDirection / joysticClamp, ref directionVelocity, directionSmoothTime, float.MaxValue, Time.deltaTime);
	}

	//call before player placed on character controller
	public void EnableGameCameraController(bool enable) {
		if (_gameCameraController != null) {
			_gameCameraController.SetActive(enable);
		}
	}

	public void EnableLimitedMove(bool enableSpeedLimit, bool enablePush) {
		_limitSpeed = enableSpeedLimit;
		_pushEnabled = enablePush;
	}

	/// <summary>
	/// Unity calls this when the CharacterController hits a collider during SimpleMove.
	/// </summary>
	private void OnControllerColliderHit(ControllerColliderHit hit) {
		if (_pushEnabled) {
			Rigidbody rb = hit.collider.attachedRigidbody;

			// no rigidbody
			if (rb == null || rb.isKinematic) {
				return;
			}

			// The impulse follows the controller's motion direction, scaled by _pushPower.
			rb.AddForce(hit.moveDirection * _pushPower, ForceMode.Impulse);

			// The timeout is only restarted when the chance roll succeeds. For example, an effect
			// at time 3.2 with a 0.5 timeout blocks further effects until 3.7.
			if (_collisionEffect != null && _nextCollisionEffectTime <= Time.time) {
				if (UnityEngine.Random.Range(0, 100) < _chanceToCollideWithEffect) {
					_nextCollisionEffectTime = Time.time + _collisionEffectTimeout;

					ParticleSystem collisionEffect = _collisionEffectQueue.Dequeue();
					Vector3 offset = new Vector3(UnityEngine.Random.Range(_collisionEffectOffSetMin.x, _collisionEffectOffSetMax.x), UnityEngine.Random.Range(_collisionEffectOffSetMin.y, _collisionEffectOffSetMax.y), 0);
					collisionEffect.transform.position = gameObject.transform.position + offset;
					// Parenting to the main camera makes the effect follow the camera after it
					// spawns.
					collisionEffect.transform.parent = Camera.main.transform;

					collisionEffect.Play(true);
					GlobalTools.PlaySound(SoundManager.Instance.LoadFromGroup("Scavenge_Collision"));
					_collisionEffectQueue.Enqueue(collisionEffect);

					DestructionEffector effector = rb.GetComponent<DestructionEffector>();
					if (effector != null) {
						// Only rigidbodies that also carry a DestructionEffector take the fixed
						// hit of 10.
						effector.Hit(10);
					}
					// Adds one step of progress for each collision that produced an effect.
					Settings.Data.PlayerProfile.ProgressAchievement("ACH_KAMIKAZE", "Collisions", 1, 1337);
				}
			}
		}
	}

	void DoMove() {
		bool stepped = false;
		// A squared length of 0.1 means the stick must give about 0.32 of full deflection before
		// the player moves.
		if (CurrentDirection.SqrMagnitude() > .1f) {
			// While grabbing or dropping, stepped stays false, so the player only gets the
			// gravity-only SimpleMove below.
			if (!animator.GetBool("grabbing") && !animator.GetBool("dropping")) {
				//Is not limited
				if (!_limitSpeed && CurrentDirection.y > 0) Speed = Vector2.SmoothDamp(Speed, RunSpeed, ref speedVelocity, _acceleration, float.MaxValue, Time.deltaTime);
				else Speed = MainSpeed;
				// The threshold is the mean of the two squared speeds. With the defaults it is (41
				// + 116) / 2 = 78.5, so the trail starts once the forward speed passes about 7.9
				// while strafe stays at 4.
				if (Speed.SqrMagnitude() > (MainSpeed.SqrMagnitude() + RunSpeed.SqrMagnitude()) / 2f) {
					if (!IsSmokeTrailActive()) ActivateSmokeTrail(true);
				} else ActivateSmokeTrail(false);
				animator.SetBool("running", true);
				//Main steps
				characterController.SimpleMove(CurrentDirection.y * Speed.y * transform.forward + CurrentDirection.x * Speed.x * transform.right); //Including Time.DeltaTime
				stepped = true;

			}
		}
		//Stopping movement if no input is pressed and reseting to the base speed
		else {
			StopMovement(false, false);
			// Resetting here makes the next run accelerate again from the normal speed.
			Speed = MainSpeed;
		}
		// Without a step this frame, SimpleMove still applies gravity. A CharacterController keeps
		// only the last SimpleMove call's horizontal motion per frame, so it is not called after a step.
		if (!stepped) characterController.SimpleMove(Vector3.down);
		// Yaw is smoothed even when the player is not stepping, so the turn still finishes after
		// the stick is released.
		CurrentRotation = Mathf.SmoothDamp(CurrentRotation, TargetRotation, ref rotationVelocity, rotationSmoothTime);
		transform.eulerAngles = new Vector3(transform.eulerAngles.x, CurrentRotation, transform.eulerAngles.z);
	}

	/// <summary>
	/// Blocking also stops the running animation and the trails at once; Update then keeps zeroing
	/// the directions while the block lasts.
	/// </summary>
	public void Block(bool block) {
		_blocked = block;
		if (block) {
			StopMovement(false, false);
		}
	}

	/// <summary>
	/// A false argument stops that axis: forward stops its speed and the trails, and strafe stops
	/// its speed. Only both false also clears the running animator flag.
	/// </summary>
	public void StopMovement(bool forward, bool strafe) {
		if (!forward && !strafe) {
			animator.SetBool("running", false);
		}
		if (!forward ) {
			_currentMoveSpeed = 0.0F;
			ActivateSmokeTrail(false);
		}
		if (!strafe ) {
			_currentStrafeSpeed = 0.0F;
		}
	}

	private bool IsSmokeTrailActive() {
		// Counts as active if either trail is still playing.
		return _currentRunTrail1.isPlaying || _currentRunTrail2.isPlaying;
	}

	/// <summary>
	/// Activation also enables the trail objects. Deactivation only stops emission and leaves the
	/// objects active, so the trails fade out.
	/// </summary>
	private void ActivateSmokeTrail(bool activate) {
		if (activate) {
			_currentRunTrail1.loop = true;
			_currentRunTrail1.gameObject.SetActive(true);
			_currentRunTrail1.enableEmission = true;
			_currentRunTrail1.Play();
			_currentRunTrail2.loop = true;
			_currentRunTrail2.gameObject.SetActive(true);
			_currentRunTrail2.enableEmission = true;
			_currentRunTrail2.Play();
		} else {
			_currentRunTrail1.loop = false;
			_currentRunTrail1.enableEmission = false;
			_currentRunTrail1.Stop();
			_currentRunTrail2.loop = false;
			_currentRunTrail2.enableEmission = false;
			_currentRunTrail2.Stop();			
		}
	}

	private Texture2D backgroud;
	private bool GUIEnable;

	/// <summary>
	/// Lazily builds a 1x1 grey texture for the panel box and builds it again if it has been
	/// destroyed.
	/// </summary>
	private Texture2D Backgroud { get {
			if (!backgroud) {
				backgroud = new Texture2D(1, 1);
				backgroud.SetPixels(new Color[] { new Color(0.45f, 0.45f, 0.45f, 1f) });
				backgroud.Apply();
			} return backgroud; } }

	/// <summary>
	/// Opens the tuning panel, as the pause menu's tuning button does. The game pauses and the
	/// event system is disabled, so the game's UI takes no input behind the panel; Close undoes both.
	/// </summary>
	public void OpenGUI() {
		GUIEnable = true;
		// Pauses through the pause menu, so Update takes the blocked path while the panel is open.
		GameFlow.PauseMenuControl.TogglePause();
		eventSystem = EventSystem.current;
		if (eventSystem) eventSystem.enabled = false;
	}

	/// <summary>
	/// Layout scales with the screen: at 1920x1080 the columns are 384 wide, the rows 72 high and
	/// the font size 27.
	/// </summary>
	public void OnGUI() {
		if (GUIEnable){
			float width = (float)Math.Floor(Screen.width / 5f);
			float height = (float)Math.Floor(Screen.height / 15f);
			GUI.skin.label.alignment = TextAnchor.MiddleCenter;
			GUI.skin.label.fontSize = GUI.skin.button.fontSize = Screen.height/40;
			GUI.skin.horizontalSlider.fixedHeight = GUI.skin.horizontalSliderThumb.fixedHeight =
			height * .8f;
			GUI.skin.box.normal.background = Backgroud;
			GUILayout.BeginVertical("box", GUILayout.Width(Screen.width), GUILayout.Height(Screen.height));
			GUILayout.Label("MF - more faster,  LF - less faster", GUILayout.Width(Screen.width), GUILayout.Height(height));
			Vector3 vec;
			DrawSlider("Acceleration (LF)", ref _acceleration, max: 5, height: height, width: width);
			DrawSlider("Normal move speed (MF)", ref _backMoveSpeed, max: 10, height: height, width: width);
			DrawSlider("Run move speed (MF)", ref _forwardMoveSpeed, max: 10, height: height, width: width);
			DrawSlider("Side move speed (MF)", ref _sideMoveSpeed, max: 10, height: height, width: width);
			DrawSlider("Rotation sensitivity (MF)", ref rotationSensitivity, max: 5, height: height, width: width);
			DrawSlider("Joystic sensitivity (MF)", ref joysticSensitivity, max: 2.5f, height: height, width: width);
			DrawSlider("Joystic clamp (A/D) (LF)", ref joysticClamp, max: 10, height: height, width: width);
			DrawSlider("Move smooth time (LF)", ref directionSmoothTime, max: 0.5f, height: height, width: width);
			DrawSlider("Rotation smooth time (LF)", ref rotationSmoothTime, max: 0.5f, height: height, width: width);
			DrawSlider("Field of view", ref fieldOfView, max: 100, height: height, width: width);
			DrawSlider("Camera distance", ref cameraDistance, max: 10, height: height, width: width);
			DrawSlider("Camera rotation", ref cameraRotation, min: -20, max: 120, height: height, width: width);
			GUILayout.BeginHorizontal();
			GUILayout.Space(width*.5f);
			// The flag turns false on the frame Close is clicked, which triggers the cleanup at
			// the end of this method.
			GUIEnable = !GUILayout.Button("Close", GUILayout.Width(width), GUILayout.Height(height));
			if (GUILayout.Button("Save", GUILayout.Width(width), GUILayout.Height(height))) Save();
			if (GUILayout.Button("Load", GUILayout.Width(width), GUILayout.Height(height))) Load();
			// The button shows the opposite of the current sandbox state, and a click flips it.
			if (GameFlow.Watch.Sandboxed) GameFlow.Watch.Sandboxed = !GUILayout.Button("Disable Sandbox", GUILayout.Width(width), GUILayout.Height(height));
			else GameFlow.Watch.Sandboxed = GUILayout.Button("Enable Sandbox", GUILayout.Width(width), GUILayout.Height(height));
			GUILayout.EndHorizontal();
			GUILayout.EndVertical();
			// Camera values are applied on every GUI call while the panel is open, so slider moves
			// show at once.
			_cam.fieldOfView = fieldOfView;
			// The vector to the camera is doubled and then clamped, so the camera is pushed out
			// to exactly cameraDistance unless the doubled gap is shorter.
			vec = (_cam.transform.position - transform.position) * 2f;
			vec = Vector3.ClampMagnitude(vec, cameraDistance);
			_cam.transform.position = transform.position + vec;
			vec = _cam.transform.eulerAngles;
			vec.x = cameraRotation;
			_cam.transform.eulerAngles = vec;
			// Kept in Settings because the rotation-drag handler reads that value, not the field.
			Settings.Data.ControlModeRotationSensitivity = rotationSensitivity;
			// MainSpeed and RunSpeed are cached vectors, so they are rebuilt here. Without this,
			// the speed sliders and Load would not change movement.
			if (!GUIEnable){
				MainSpeed = new Vector2(_sideMoveSpeed, _backMoveSpeed);
				RunSpeed = new Vector2(_sideMoveSpeed, _forwardMoveSpeed);
				GameFlow.PauseMenuControl.TogglePause();
				if (eventSystem) eventSystem.enabled = true;
			}
		}
	}

	private void DrawSlider(string name, ref float value, float min = 0, float max = 10, float height = 100 , float width = 100) {
		GUILayout.BeginHorizontal(GUILayout.Height(height));
		GUILayout.Label(name, GUILayout.Width(width), GUILayout.Height(height));
		// The slider bounds only limit dragging; a value loaded outside them is shown as it is
		// until the slider is moved.
		value = GUILayout.HorizontalSlider(value, min, max, GUILayout.Height(height));
		GUILayout.Label(value.ToString("0.000"), GUILayout.Width(width/2), GUILayout.Height(height));
		GUILayout.EndHorizontal();
	}

	/// <summary>
	/// Writes each tuned value under its own PlayerPrefs key; Load reads the same keys.
	/// </summary>
	private void Save() {
		PlayerPrefs.SetFloat("_acceleration", _acceleration);
		PlayerPrefs.SetFloat("_backMoveSpeed", _backMoveSpeed);
		PlayerPrefs.SetFloat("_sideMoveSpeed", _sideMoveSpeed);
		PlayerPrefs.SetFloat("_forwardMoveSpeed", _forwardMoveSpeed);
		PlayerPrefs.SetFloat("rotationSensitivity", rotationSensitivity);
		PlayerPrefs.SetFloat("joysticSensitivit", joysticSensitivity);
		PlayerPrefs.SetFloat("joysticClamp", joysticClamp);
		PlayerPrefs.SetFloat("directionSmoothTime", directionSmoothTime);
		PlayerPrefs.SetFloat("rotationSmoothTime", rotationSmoothTime);
		PlayerPrefs.SetFloat("fieldOfView", fieldOfView);
		PlayerPrefs.SetFloat("cameraDistance", cameraDistance);
		PlayerPrefs.SetFloat("cameraRotation", cameraRotation);
	}

	private void Load() {
		// A key that was never saved keeps its current value, because that value is passed as the
		// default.
		_acceleration = PlayerPrefs.GetFloat("_acceleration", _acceleration);
		_backMoveSpeed = PlayerPrefs.GetFloat("_backMoveSpeed", _backMoveSpeed);
		_sideMoveSpeed = PlayerPrefs.GetFloat("_sideMoveSpeed", _sideMoveSpeed);
		_forwardMoveSpeed = PlayerPrefs.GetFloat("_forwardMoveSpeed", _forwardMoveSpeed);
		rotationSensitivity = PlayerPrefs.GetFloat("rotationSensitivity", rotationSensitivity);
		joysticSensitivity = PlayerPrefs.GetFloat("joysticSensitivit", joysticSensitivity);
		joysticClamp = PlayerPrefs.GetFloat("joysticClamp", joysticClamp);
		directionSmoothTime = PlayerPrefs.GetFloat("directionSmoothTime", directionSmoothTime);
		rotationSmoothTime = PlayerPrefs.GetFloat("rotationSmoothTime", rotationSmoothTime);
		fieldOfView = PlayerPrefs.GetFloat("fieldOfView", fieldOfView);
		cameraDistance = PlayerPrefs.GetFloat("cameraDistance", cameraDistance);
		cameraRotation = PlayerPrefs.GetFloat("cameraRotation", cameraRotation);
		// Loaded speeds reach MainSpeed and RunSpeed only when the panel closes.
		Settings.Data.ControlModeRotationSensitivity = rotationSensitivity;
	}
}
