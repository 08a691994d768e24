using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Stands in for the editor's scenes and prefabs: the assets, bundles and scenes that the scripts
/// use, made in code with only the objects and fields that they read. Sprites are blank.
/// </summary>
public static class World
{
	/// <summary>The script method that each button is wired to, as the engine's Button would call it.</summary>
	public static readonly Dictionary<GameObject, Action> Wired = new Dictionary<GameObject, Action>();

	private static readonly Sprite _blank = new Sprite { name = "Blank" };
	private static readonly PhysicsMaterial2D _wood = new PhysicsMaterial2D("Wood");
	private static readonly PhysicsMaterial2D _grass = new PhysicsMaterial2D("Grass");
	private static GameData _tutorial;
	private static GameObject _baton;

	public static void Register()
	{
		SortingLayer.Names.AddRange(new[] { "Back", "Front" });
		var menu = Data("menu");
		_tutorial = Data("tutorial");
		_baton = Baton();
		var config = new GameObject("Config");
		config.AddComponent<C>()
			.Set("_charactersAvailable", new List<PlayerPair> { Pair("chara"), Pair("charb") })
			.Set("_gameData2Player", new List<GameData> { Data("map1"), Data("map2") })
			.Set("_gameDataMenu", menu)
			.Set("_gameDataTutorial", _tutorial)
			.Set("_gameplayUiBatonIndicatorPrefab", BatonIndicator())
			.Set("_powerIndicatorPrefab", PowerIndicator());
		Resources.Register("Config", config);
		Resources.Register("Sounds", Sounds());

		SceneManager.Register(0, "PreGame", () =>
			new GameObject("PreGame").AddComponent<PreGame>().Set("_preventStripping", new[] { config }));
		SceneManager.Register(C.SceneLoaderIndex, "Loader", () =>
		{
			var loader = new GameObject("Loader");
			loader.AddComponent<Animator>().AddEvent("FadeIn", "FadedIn").AddEvent("FadeOut", "FadedOut");
			loader.AddComponent<SceneLoader>();
		});
		Bundle("menu", () => Menu());
		Bundle("map1", () => Map(true, false));
		Bundle("map2", () => Map(false, false));
		Bundle("tutorial", () => Map(true, true));
		foreach (var c in new[] { "chara", "charb" })
			AssetBundle.Register(c, new Dictionary<string, UnityEngine.Object>
			{
				["left"] = Character(c == "chara" ? "CharALeft" : "CharBLeft", null),
				["right"] = Character(c == "chara" ? "CharARight" : "CharBRight", null),
			}, new Dictionary<string, Action>());
	}

	private static void Bundle(string name, Action scene) =>
		AssetBundle.Register(name, new Dictionary<string, UnityEngine.Object>(), new Dictionary<string, Action> { [name] = scene });

	private static GameData Data(string sceneBundle)
	{
		var data = ScriptableObject.CreateInstance<GameData>()
			.Set("_sceneBundle", sceneBundle)
			.Set("_bundles", new List<string>());
		data.name = sceneBundle;
		return data;
	}

	private static ObjectFromBundle Part(string bundle, string localId, string key = null) =>
		new ObjectFromBundle { key = key }.Set("_bundle", bundle).Set("_localId", localId);

	private static PlayerPair Pair(string bundle) =>
		new PlayerPair().Set("_left", Part(bundle, "left")).Set("_right", Part(bundle, "right"));

	private static GameObject Sounds()
	{
		var sounds = new GameObject("Sounds");
		sounds.AddComponent<Animator>();
		var script = sounds.AddComponent<Sounds>()
			.Set("_bgmMixer", new AudioMixer("Music"))
			.Set("_sfxMixer", new AudioMixer("Effects"));
		foreach (var name in new[] { "ButtonDown", "ButtonUp", "GrabBaton", "KingKnocked", "Lose", "Negative", "Positive1",
			"Positive2", "Powering", "TargetKing", "ThrowSoft", "ThrowStrong", "TurnStart", "Win", "BgmGameplay", "BgmThrow" })
			script.Set("_" + char.ToLower(name[0]) + name.Substring(1), Object(name, sounds.transform).AddComponent<AudioSource>());
		var type = typeof(Sounds).GetNestedType("CollisionSound", BindingFlags.NonPublic);
		var collisions = Array.CreateInstance(type, 4);
		int i = 0;
		foreach (var other in new[] { _grass, _wood })
			foreach (var heavy in new[] { true, false })
				collisions.SetValue(Activator.CreateInstance(type, true)
					.Set("_audioSource", Object($"WoodOn{other.name}{(heavy ? "Heavy" : "Light")}", sounds.transform).AddComponent<AudioSource>())
					.Set("_mat1", _wood)
					.Set("_mat2", other)
					.Set("_isHeavy", heavy), i++);
		script.Set("_collisionSounds", collisions);
		return sounds;
	}

	private static GameObject Baton()
	{
		var baton = new GameObject("Baton");
		baton.AddComponent<SpriteRenderer>().sprite = _blank;
		baton.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
		baton.AddComponent<Collider2D>().sharedMaterial = _wood;
		baton.AddComponent<CollisionEffects>();
		baton.AddComponent<Moveable>().enabled = false;
		baton.AddComponent<TrackedByCamera>().Set("_destroyOnStopMoving", true).enabled = false;
		baton.AddComponent<DestroyOnClear>();
		return baton;
	}

	private static GameObject BatonIndicator()
	{
		var indicator = new GameObject("BatonIndicator");
		indicator.AddComponent<Animator>();
		indicator.AddComponent<GameplayUiBatonIndicator>()
			.Set("_batonImage", Object("BatonIndicatorImage", indicator.transform).AddComponent<Image>());
		return indicator;
	}

	private static GameObject PowerIndicator()
	{
		var indicator = new GameObject("PowerIndicator");
		indicator.AddComponent<Animator>().AddEvent("FadeOut", "FadedOut");
		indicator.AddComponent<PowerIndicator>();
		return indicator;
	}

	private static GameObject Character(string name, Transform parent)
	{
		var character = Object(name, parent);
		var arm = Object(name + "Arm", character.transform, 0, 1);
		character.AddComponent<Character>()
			.Set("_animator", character.AddComponent<Animator>())
			.Set("_throwingArm", arm.transform)
			.Set("_batonPoint", Object(name + "BatonPoint", arm.transform, 0, .5f).transform)
			.Set("_glow", Object(name + "Glow", character.transform).AddComponent<Animator>())
			.Set("_rotationOffset", 30f);
		return character;
	}

	private static void Menu()
	{
		Camera(false);
		var quit = Button("QuitButton");
		var menu = Object("Menu").AddComponent<Menu>().Set("_quitButton", quit);
		menu.gameObject.AddComponent<Animator>();
		Wired[Button("InfoButton")] = menu.InfoButtonPressed;
		Wired[Button("DuelButton")] = menu.DuelButtonPressed;
		Wired[Button("MusicButton")] = menu.MusicButtonPressed;
		Wired[Button("SoundButton")] = menu.SoundButtonPressed;
		Wired[quit] = menu.QuitButtonPressed;
		Object("Background", Object("Backdrop").transform).AddComponent<PanLoop>().Set("_xPerSec", 1f).Set("_xPeriod", 2f);
	}

	/// <summary>
	/// A map: player 1 on the left or the right, each player's kubbs (the ones that player must knock),
	/// a kubb of no player, the king and the ground. The tutorial's player 2 has its character in the
	/// scene, and only player 1 plays.
	/// </summary>
	private static void Map(bool player1Left, bool tutorial)
	{
		Camera(true);
		var players = new[] { Player(1, player1Left, tutorial), Player(2, !player1Left, tutorial) };
		Object("GameController").AddComponent<GameController>()
			.Set("_players", tutorial ? new[] { players[0] } : players)
			.Set("_batonsPerTurn", new List<GameObject> { _baton, _baton });
		for (int i = 1; i <= 3; i++)
		{
			Kubb($"P1Kubb{i}", players[0], player1Left ? 2 + i : -2 - i);
			if (!tutorial)
				Kubb($"P2Kubb{i}", players[1], player1Left ? -2 - i : 2 + i);
		}
		Kubb("FieldKubb", null, 1.5f);
		var king = Piece("King", 0);
		king.AddComponent<King>().Set("_glow", Object("KingGlow", king.transform).AddComponent<Animator>());
		Detector(king);
		var ground = Object("Ground", null, 0, -4.5f);
		ground.AddComponent<Collider2D>().sharedMaterial = _grass;
		ground.AddComponent<CollisionEffects>().Set("_skipShake", true);
		var mask = Object("Mask");
		mask.AddComponent<SpriteMask>();
		mask.AddComponent<SpriteMaskSortingLayerHack>().Set("_frontLayer", "Front").Set("_backLayer", "Back");

		var ui = Object("GameplayUi");
		ui.AddComponent<Animator>();
		var container = Object("BatonContainer", ui.transform);
		container.SetActive(!tutorial);
		var gameplayUi = ui.AddComponent<GameplayUi>().Set("_batonContainer", container.transform);
		if (!tutorial)
			Wired[Button("PlayButton", ui.transform)] = gameplayUi.PlayButtonPressed;
		Wired[Button("MenuButton", ui.transform)] = gameplayUi.MenuButtonPressed;
		if (!tutorial)
			return;

		var steps = new[] { "_step1", "_step2", "_step3", "_step4", "_wrongKubb", "_lose", "_win" };
		var script = Object("Tutorial").AddComponent<Tutorial>();
		foreach (var step in steps)
			script.Set(step, Object("Tutorial" + char.ToUpper(step[1]) + step.Substring(2), script.transform).AddComponent<Animator>());
		Button("RetryButton").AddComponent<SceneChangeButton>()
			.Set("_scene", _tutorial)
			.Set("_objects", new[] { Part("chara", "left", "player1_left"), Part("chara", "right", "player1_right") });
	}

	private static void Camera(bool shakes)
	{
		// The shake moves the rig, and MainCamera frames the pieces from inside it.
		var rig = Object("CameraRig");
		if (shakes)
			rig.AddComponent<CameraShake>();
		var camera = Object("Camera", rig.transform);
		camera.transform.localPosition = new Vector3(0, 0, -10);
		camera.AddComponent<Camera>();
		camera.AddComponent<MainCamera>();
	}

	/// <summary>The slot's placeholder, or the tutorial's character, comes before Player, so that it is in place when Player starts.</summary>
	private static Player Player(int number, bool left, bool tutorial)
	{
		var player = Object($"Player{number}", null, left ? -6 : 6, -2);
		string side = left ? "left" : "right";
		if (tutorial && number == 2)
			Character("Opponent", player.transform);
		else
			Object($"Player{number}Slot", player.transform).AddComponent<PrefabFromBundle>().Set("_key", $"player{number}_{side}");
		return player.AddComponent<Player>().Set("_isLeft", left);
	}

	private static void Kubb(string name, Player player, float x)
	{
		var kubb = Piece(name, x);
		kubb.AddComponent<Kubb>()
			.Set("_kubber", player)
			.Set("_glow", Object(name + "Glow", kubb.transform).AddComponent<Animator>());
		kubb.AddComponent<DestroyOnClear>();
		Detector(kubb);
	}

	private static GameObject Piece(string name, float x)
	{
		var piece = Object(name, null, x, -3.5f);
		piece.AddComponent<Animator>();
		piece.AddComponent<Moveable>();
		piece.AddComponent<Collider2D>().sharedMaterial = _wood;
		piece.AddComponent<CollisionEffects>();
		return piece;
	}

	private static void Detector(GameObject piece)
	{
		var detector = Object(piece.name + "Detector", piece.transform);
		detector.AddComponent<Collider2D>();
		detector.AddComponent<KnockDetector>();
	}

	private static GameObject Button(string name, Transform parent = null)
	{
		var button = Object(name, parent);
		button.AddComponent<ButtonSounds>();
		return button;
	}

	private static GameObject Object(string name, Transform parent = null, float x = 0, float y = 0)
	{
		var o = new GameObject(name);
		o.transform.SetParent(parent);
		o.transform.localPosition = new Vector3(x, y);
		return o;
	}

	/// <summary>Sets a serialized field, as the editor does.</summary>
	private static T Set<T>(this T target, string field, object value)
	{
		var type = target.GetType();
		FieldInfo f;
		while ((f = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) == null)
			type = type.BaseType;
		f.SetValue(target, value);
		return target;
	}
}
