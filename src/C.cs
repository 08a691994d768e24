/*
 * Holds tuning values and prefab references on one persistent object and exposes them through
 * static properties. When the game starts, Init instantiates the Config prefab from Resources. Its
 * Awake sets the static instance that every property reads, so reading a property before that
 * Awake throws a NullReferenceException. Any later copy destroys itself, so the first instance
 * stays alive across scene loads.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class C : MonoBehaviour
{
	public const string PPTutorialStarted = "tutorialStarted";

	public const int SceneLoaderIndex = 1;

	/// <summary>
	/// Set by the first Awake and never cleared here, so the properties keep reading the same
	/// object after scene changes.
	/// </summary>
	private static C _i;

	[SerializeField] private float _cameraShakeDuration = .15f;
	[SerializeField] private float _cameraShakeForceMult = .075f;
	[SerializeField] private float _cameraShakeForceMin = .45f;
	[SerializeField] private float _cameraShakeForceMax = 1;
	[SerializeField] private float _cameraBoundaryReturnDelay = .5f;
	[SerializeField] private float _cameraBoundaryReturnPerSecond = 3;
	[SerializeField] private List<PlayerPair> _charactersAvailable;
	[SerializeField] private List<GameData> _gameData2Player;
	[SerializeField] private GameData _gameDataMenu;
	[SerializeField] private GameData _gameDataTutorial;
	[SerializeField] private float _knockDetectorPrepareTime = .1f;
	[SerializeField] private float _moveableShrinkOver = .15f;
	[SerializeField] private float _moveableCanClearAfter = .1f;
	[SerializeField] private float _moveableLowMovementThreshold = .005f;
	[SerializeField] private float _moveableLowMovementPeriod = 2.5f;
	[SerializeField] private GameObject _gameplayUiBatonIndicatorPrefab;
	[SerializeField] private GameObject _powerIndicatorPrefab;
	/// <summary>
	/// This field is not serialized, unlike its neighbours, so the inspector cannot change it and
	/// SoundCollisionCooldown stays at .4 seconds.
	/// </summary>
	private float _soundCollisionCooldown = .4f;
	[SerializeField] private float _soundCollisionHeavyThreshold = .3f;
	[SerializeField] private float _soundCollisionLightThreshold = .1f;
	[SerializeField] private float _soundOffVolume = -100;
	[SerializeField] private float _throwForceConstant = 200f;
	[SerializeField] private float _throwMinPower = .3f;
	[SerializeField] private float _throwMaxPower = 4f;
	[SerializeField] private float _throwMaxPowerAfter = 1.25f;
	[SerializeField] private float _throwRotationFactor = 70;
	[SerializeField] private float _throwRotationSpeed = 4;
	[SerializeField] private float _tutorialResetStep3After = 6;

	/// <summary>
	/// Recomputed on each read as the AssetBundles folder inside the platform's StreamingAssets
	/// path.
	/// </summary>
	public static string AssetBundlePath =>
		Path.Combine(Application.streamingAssetsPath, "AssetBundles");

	/// <summary>
	/// Needs no scene object. If Resources holds no Config prefab, the load returns null and
	/// Instantiate throws. If the prefab lacks this component, _i is never set.
	/// </summary>
	[RuntimeInitializeOnLoadMethod]
	private static void Init() =>
		Instantiate(Resources.Load<GameObject>("Config"));

	public static float CameraShakeDuration => _i._cameraShakeDuration;
	public static float CameraShakeForceMult => _i._cameraShakeForceMult;
	public static float CameraShakeForceMin => _i._cameraShakeForceMin;
	public static float CameraShakeForceMax => _i._cameraShakeForceMax;
	public static float CameraBoundaryReturnDelay => _i._cameraBoundaryReturnDelay;
	public static float CameraBoundaryReturnPerSecond => _i._cameraBoundaryReturnPerSecond;
	public static IReadOnlyList<PlayerPair> CharactersAvailable => _i._charactersAvailable;
	public static IReadOnlyList<GameData> GameData2Player => _i._gameData2Player;
	public static GameData GameDataMenu => _i._gameDataMenu;
	public static GameData GameDataTutorial => _i._gameDataTutorial;
	public static GameObject GameplayUiBatonIndicator => _i._gameplayUiBatonIndicatorPrefab;
	public static float KnockDetectorPrepareTime => _i._knockDetectorPrepareTime;
	public static float MoveableShrinkOver => _i._moveableShrinkOver;
	public static float MoveableCanClearAfter => _i._moveableCanClearAfter;
	public static float MoveableLowMovementThreshold => _i._moveableLowMovementThreshold;
	public static float MoveableLowMovementPeriod => _i._moveableLowMovementPeriod;
	public static GameObject PowerIndicator => _i._powerIndicatorPrefab;
	public static float SoundCollisionCooldown => _i._soundCollisionCooldown;
	public static float SoundCollisionHeavyThreshold => _i._soundCollisionHeavyThreshold;
	public static float SoundCollisionLightThreshold => _i._soundCollisionLightThreshold;
	public static float SoundOffVolume => _i._soundOffVolume;
	public static float ThrowForceConstant => _i._throwForceConstant;
	public static float ThrowMinPower => _i._throwMinPower;
	public static float ThrowMaxPower => _i._throwMaxPower;
	/// <summary>
	/// The power range divided by _throwMaxPowerAfter. With the defaults, (4 - .3) / 1.25 = 2.96. A
	/// zero duration gives infinity, or NaN when both powers are equal.
	/// </summary>
	public static float ThrowPowerPerSecond =>
		(_i._throwMaxPower - _i._throwMinPower) / _i._throwMaxPowerAfter;
	public static float ThrowRotationFactor => _i._throwRotationFactor;
	public static float ThrowRotationSpeed => _i._throwRotationSpeed;
	public static float TutorialResetStep3After => _i._tutorialResetStep3After;

	private void Awake()
	{
		// A second Config, from a scene or a repeated Init, removes its whole object, so the
		// values keep coming from the first instance.
		if (_i != null)
		{
			Destroy(gameObject);
			return;
		}

		_i = this;
		// Without this, the next scene load would destroy the config and leave _i pointing at a
		// destroyed object.
		DontDestroyOnLoad(gameObject);
	}
}
