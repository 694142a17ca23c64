/*
 * Builds a scavenge scene in code: a camera, a player with its movement, effects, interaction and
 * inventory components, a game flow with pause menu and watch, a sound manager, a breakable crate,
 * an event system and two drag areas. It then sends Awake and Start to every live object. Run
 * parses one command and drives a drag, frames, a collision, a queued GUI click or slide, or a
 * call on the player movement or game flow. It then compares a fresh snapshot of state strings
 * with the last one, so it reports only what changed. Frames advance the static Time by a 1/60
 * step and send Update, then OnGUI.
 */
using Assets.Scripts.Gameplay.Scavenge;
using Assets.Scripts.Gameplay.Scavenge.Inputs;
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using Object = UnityEngine.Object;

/// <summary>
/// Does the engine's part for the scavenge scene: sets it up in code, as loading it would, and runs
/// typed commands against it as Unity would deliver them.
/// </summary>
public class ScavengeScene
{
	/// <summary>
	/// This list appears in the startup banner and in the reply to an unknown command.
	/// </summary>
	public const string Commands = "drag X Y | release | turn X | frames [N] | hit | click CAPTION | slide LABEL VALUE"
		+ " | panel | pause | block on|off | limit SPEED PUSH (on|off) | gamecamera on|off | destroy";

	/// <summary>
	/// Crate tests false once hits have destroyed it; Run and State check that before touching its
	/// components.
	/// </summary>
	public readonly GameObject Player, Crate, GameCameraController;
	public readonly Camera Camera;
	public readonly ScavengePlayer ScavengePlayer;
	public readonly ParticleSystem RunTrail;
	/// <summary>
	/// The setter is private so that only AddGameFlow replaces it; pause and Paused therefore
	/// always use the newest flow.
	/// </summary>
	public GameFlow GameFlow { get; private set; }
	/// <summary>
	/// These are the two drag areas; only _rotation has its _rotationArea field set, so only it
	/// raises rotation events.
	/// </summary>
	private readonly InputController _joystick, _rotation;
	/// <summary>
	/// The last snapshot from State, compared index by index in Run.
	/// </summary>
	private string[] _state;
	/// <summary>
	/// The GUI text drawn by the last OnGUI pass, as of the previous command.
	/// </summary>
	private string _panel = "";

	public ScavengeScene() {
		// The engine's object list is static, so objects left by an earlier scene (for example an
		// earlier test's) are destroyed first, and each gets OnDestroy.
		foreach (GameObject old in GameObject.live.ToArray()) Object.Destroy(old);

		Camera = new GameObject("Main Camera").AddComponent<Camera>();
		Camera.transform.position = new Vector3(0, 3, -4);
		Camera.transform.eulerAngles = new Vector3(20, 0, 0);

		Player = new GameObject("Player");
		// The trail starts inactive, so Send skips it; only its isPlaying flag is watched.
		RunTrail = Trail("Run trail 1");
		PlayerMovement movement = Player.AddComponent<PlayerMovement>();
		// Serialized private fields are filled through Set, as the inspector would fill them; a
		// misspelt field name makes GetField return null and Set throw.
		Set(movement, "animator", Player.AddComponent<Animator>());
		Set(movement, "characterController", Player.AddComponent<CharacterController>());
		Set(movement, "_currentRunTrail1", RunTrail);
		Set(movement, "_currentRunTrail2", Trail("Run trail 2"));
		Set(movement, "_collisionEffect", new GameObject("Collision effect").AddComponent<ParticleSystem>());
		GameCameraController = new GameObject("Game camera controller");
		Set(movement, "_gameCameraController", GameCameraController);
		ScavengePlayer = Player.AddComponent<ScavengePlayer>();
		Set(ScavengePlayer, "playerMovement", movement);
		Set(ScavengePlayer, "playerInteraction", Player.AddComponent<PlayerInteraction>());
		Set(ScavengePlayer, "playerInventory", Player.AddComponent<PlayerInventory>());

		AddGameFlow();
		// The group name and its two clips let LoadFromGroup pick either clip; the tests check
		// only the "collision_" prefix.
		SoundManager.Group collision = new SoundManager.Group { name = "Scavenge_Collision" };
		collision.clips = new[] { new AudioClip { name = "collision_1" }, new AudioClip { name = "collision_2" } };
		Set(new GameObject("Sound manager").AddComponent<SoundManager>(), "_groups", new[] { collision });

		// The crate sits 2 units ahead of the unturned player, and it gets a collider, a rigidbody
		// and a destruction effector, so a hit can push it and break it.
		Crate = new GameObject("Crate");
		Crate.transform.position = new Vector3(0, 0, 2);
		Crate.AddComponent<Collider>();
		Crate.AddComponent<Rigidbody>();
		Crate.AddComponent<DestructionEffector>();

		// EventSystem.current finds this object; Drag refuses to deliver while it is disabled.
		new GameObject("Event system").AddComponent<EventSystem>();
		_joystick = new GameObject("Joystick area").AddComponent<InputController>();
		_rotation = new GameObject("Rotation area").AddComponent<InputController>();
		Set(_rotation, "_rotationArea", true);

		// Awake reaches every active object before any Start, as in Unity. The snapshot is taken
		// afterwards, so the first command reports only its own changes.
		Send("Awake");
		Send("Start");
		_state = State();
	}

	/// <summary>
	/// The GameFlow properties find the pause menu and watch through GetComponent on their own
	/// object, so all three must share it. The tests call this again after destroying the first
	/// flow.
	/// </summary>
	public GameFlow AddGameFlow() {
		GameObject flow = new GameObject("Game flow");
		flow.AddComponent<PauseMenuControl>();
		flow.AddComponent<Watch>();
		return GameFlow = flow.AddComponent<GameFlow>();
	}

	/// <summary>Runs one typed command and answers with what it changed.</summary>
	public string Run(string command) {
		// Repeated spaces are dropped. For example, "frames" alone gives one word, and the count
		// defaults to 1.
		string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		// Numbers are parsed in the invariant culture, so "0.5" parses the same in every locale.
		Func<int, float> number = i => float.Parse(words[i], CultureInfo.InvariantCulture);
		// Any word other than on or off throws FormatException, which is caught below and reported
		// as malformed.
		Func<int, bool> on = i => words[i] == "on" ? true : words[i] == "off" ? false : throw new FormatException();
		PlayerMovement movement = ScavengePlayer.PlayerMovement;
		try {
			// A blank line gives null here and falls through to the unknown-command reply.
			switch (words.FirstOrDefault()) {
				case "drag": return Drag(_joystick, new Vector2(number(1), number(2)), false);
				case "release": return Drag(_joystick, Vector2.zero, true);
				case "turn": return Drag(_rotation, new Vector2(number(1), 0), false);
				case "frames": Frames(words.Length > 1 ? int.Parse(words[1]) : 1); break;
				case "hit":
					// Earlier hits may already have destroyed the crate.
					if (!Crate) return "the crate is gone";
					// This imitates the character controller touching the crate while moving along
					// the player's facing.
					Player.SendMessage("OnControllerColliderHit", new ControllerColliderHit { collider = Crate.GetComponent<Collider>(), moveDirection = Player.transform.forward });
					break;
				// The click is only queued; the button sees it on the next OnGUI pass, so a
				// "frames" command has to follow.
				case "click": GUILayout.Click(string.Join(" ", words.Skip(1))); return "click queued";
				// Every word between the command and the last one forms the label. For example,
				// "slide Field of view 40" gives the label "Field of view" and the value 40.
				case "slide": GUILayout.Slide(string.Join(" ", words.Skip(1).SkipLast(1)), number(words.Length - 1)); return "slider move queued";
				case "panel": movement.OpenGUI(); break;
				case "pause": GameFlow.PauseMenuControl.TogglePause(); break;
				case "block": movement.Block(on(1)); break;
				case "limit": movement.EnableLimitedMove(on(1), on(2)); break;
				case "gamecamera": movement.EnableGameCameraController(on(1)); break;
				case "destroy": Object.Destroy(Player); break;
				default: return "unknown command; commands: " + Commands;
			}
		} catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException) {
			return "malformed command: " + command;
		}
		string[] state = State();
		// State always returns the same number of entries in the same order, so comparing by index
		// is valid. After "pause", only the "paused" entry differs.
		string changed = string.Join("\n", state.Where((value, i) => value != _state[i]));
		_state = state;
		string panel = GUILayout.drawn.ToString();
		// An empty GUI pass means that no panel was drawn, which is reported as closed.
		if (panel != _panel) changed += "\n" + (panel == "" ? "panel closed" : panel);
		_panel = panel;
		// Trim removes the blank entry that State gives while the player is alive.
		return changed.Trim() == "" ? "no change" : changed.Trim();
	}

	private string Drag(InputController area, Vector2 delta, bool end) {
		// The tuning panel disables the event system, so drags are refused while it is open.
		if (!EventSystem.current.enabled) return "the event system is disabled: no drag";
		PointerEventData data = new PointerEventData { delta = delta };
		// end delivers OnEndDrag, which the rotation area ignores.
		if (end) area.OnEndDrag(data);
		else area.OnDrag(data);
		return "drag delivered";
	}

	/// <summary>Each frame runs Update on every active object, then the GUI pass.</summary>
	private void Frames(int count) {
		for (int i = 0; i < count; i++) {
			// The fixed step accumulates into Time.time, and SimpleMove uses that to tell one
			// frame from the next.
			Time.deltaTime = 1f / 60;
			Time.time += Time.deltaTime;
			Send("Update");
			// The cleared text afterwards holds exactly one GUI pass, which Run compares with
			// _panel.
			GUILayout.drawn.Clear();
			Send("OnGUI");
		}
	}

	private string[] State() {
		Transform player = Player.transform;
		return new[] {
			"position " + player.position, "facing " + player.eulerAngles.y.ToString("0.0"),
			"running " + Player.GetComponent<Animator>().GetBool("running"), "trails " + (RunTrail.isPlaying ? "on" : "off"),
			"camera " + Camera.transform.position + " angle " + Camera.transform.eulerAngles.x + " fov " + Camera.fieldOfView,
			"paused " + GameFlow.Paused, "event system " + (EventSystem.current.enabled ? "enabled" : "disabled"),
			"sandbox " + GameFlow.Watch.Sandboxed, "game camera " + (GameCameraController.activeSelf ? "on" : "off"),
			Crate ? "crate velocity " + Crate.GetComponent<Rigidbody>().velocity : "crate broken",
			Player ? "" : "player destroyed",
		};
	}

	private ParticleSystem Trail(string name) {
		GameObject trail = new GameObject(name);
		trail.SetActive(false);
		return trail.AddComponent<ParticleSystem>();
	}

	/// <summary>
	/// The list is copied, because a message may create or destroy objects; destroyed and inactive
	/// objects are skipped.
	/// </summary>
	private static void Send(string message) {
		foreach (GameObject go in GameObject.live.ToArray()) {
			if (go && go.activeSelf) go.SendMessage(message);
		}
	}

	/// <summary>Sets a serialized field, as the inspector would.</summary>
	private static void Set(object component, string field, object value) {
		// Only instance fields declared on the component's own type are found; a private field of
		// a base class gives null.
		component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(component, value);
	}
}
