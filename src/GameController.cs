/*
 * Runs a turn-based match. It passes turns between players starting at a random one, hands the
 * current player batons one at a time on Fire1, and waits until no registered object is moving. It
 * then continues the turn, passes it on, or ends the game. Pieces register through the static
 * methods, and Kubb and King knock events update the remaining-kubb sets and pick sounds. Static
 * events announce gameplay, throw, clear, turn and game-over changes. Prepare2Player must run
 * before Next2PlayerMatch, and prefabs must be set before Start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GameController : MonoBehaviour
{
	public static event Action onGameplayUnderway;
	public static event Action onGameOver;
	public static event Action onThrowUnderway;
	public static event Action onClear;
	public static event Action<Player, int> onTurnStart;

	/// <summary>
	/// Assigned outside this class. Start throws NotSupportedException through H.Assert if it is
	/// still null.
	/// </summary>
	public static IReadOnlyDictionary<string, GameObject> prefabs;
	private static GameData[] _2PlayerOrderedMaps;
	private static ObjectFromBundle[] _2PlayerObjects;
	private static int _curMapI;

	[SerializeField] private List<GameObject> _batonsPerTurn;
	[SerializeField] private float _moveableMinXPos = -12f;
	[SerializeField] private float _moveableMaxXPos = 12f;
	[SerializeField] private float _moveableMinYPos = -4f;
	[SerializeField] private Player[] _players;
	[SerializeField] private bool _alwaysEndTurn;

	private HashSet<King> _kings;
	private Dictionary<Player, HashSet<Kubb>> _remainingKubbs;
	private HashSet<TrackedByCamera> _trackedByCamera;
	private HashSet<GameObject> _movingObjects;
	private bool _isGameOver;

	private int _curPlayerI;
	private Player _curPlayer;
	private List<GameObject> _batonsRemaining;
	private bool _waitingToSettle;
	private bool _alreadyKnockedOneOfOwn;
	private bool _kingKnocked;

	public static bool GameplayUnderway { get; private set; }
	public static bool ThrowUnderway { get; private set; }
	public static GameController Instance { get; private set; }
	public static bool IsGameOver => Instance._isGameOver;
	public static bool IsKingKnocked => Instance._kingKnocked;
	public static IReadOnlyList<GameObject> BatonsPerTurn => Instance._batonsPerTurn;
	public static IReadOnlyCollection<TrackedByCamera> TrackedByCamera => Instance._trackedByCamera;
	public static float MoveableMinXPos => Instance._moveableMinXPos;
	public static float MoveableMaxXPos => Instance._moveableMaxXPos;
	public static float MoveableMinYPos => Instance._moveableMinYPos;

	public static void Prepare2Player(ObjectFromBundle[] objects)
	{
		_2PlayerObjects = objects;
		// Shuffles by sorting on one random key per map, which OrderBy draws once per element.
		_2PlayerOrderedMaps = C.GameData2Player
			.OrderBy(_ => UnityEngine.Random.value)
			.ToArray();
		// Starts at -1 so the first Next2PlayerMatch loads index 0.
		_curMapI = -1;
	}

	public static void Next2PlayerMatch()
	{
		// Cycles through the maps: with 3 maps the indices run 0, 1, 2, 0 and so on.
		_curMapI = (_curMapI + 1) % _2PlayerOrderedMaps.Length;
		SceneLoader.Load(_2PlayerOrderedMaps[_curMapI], _2PlayerObjects);
	}

	public static void RegisterTrackedByCamera(TrackedByCamera tracked) =>
		Instance._trackedByCamera.Add(tracked);

	public static void ClearTrackedByCamera(TrackedByCamera tracked)
	{
		// A destroyed controller compares equal to null, so pieces cleaned up after it simply skip
		// this.
		if (Instance == null)
			return;
		Instance._trackedByCamera.Remove(tracked);
	}

	public static void RegisterMovingObject(GameObject obj) => Instance._movingObjects.Add(obj);

	public static void ClearMovingObject(GameObject obj)
	{
		if (Instance == null)
			return;
		Instance._movingObjects.Remove(obj);
		// The last moving object to stop after a throw starts the settle check. Objects that stop
		// while no throw is pending change nothing else.
		if (Instance._waitingToSettle && Instance._movingObjects.Count == 0)
			Instance.StartCoroutine(Instance.Settled());
	}

	public static void ExitToMenu()
	{
		GameplayUnderway = false;
		onGameplayUnderway?.Invoke();
		// The flag is reset only when it was set, so listeners get onThrowUnderway only on a real
		// change.
		if (ThrowUnderway)
		{
			ThrowUnderway = false;
			onThrowUnderway?.Invoke();
		}
		// Ends the 2-player session, so Prepare2Player must run again before the next match.
		_2PlayerOrderedMaps = null;
		_2PlayerObjects = null;
		SceneLoader.Load(C.GameDataMenu);
	}

	public static void RegisterKubb(Player player, Kubb kubb) =>
		Instance._remainingKubbs[player].Add(kubb);

	public static void RegisterKing(King king) => Instance._kings.Add(king);

	private void Awake()
	{
		Instance = this;

		// Each player gets one empty set. RegisterKubb for a player missing from _players throws
		// KeyNotFoundException.
		_remainingKubbs = _players
			.Aggregate(new Dictionary<Player, HashSet<Kubb>>(), (d, player) =>
			{
				d[player] = new HashSet<Kubb>();
				return d;
			});
		_kings = new HashSet<King>();
		_trackedByCamera = new HashSet<TrackedByCamera>();
		_movingObjects = new HashSet<GameObject>();

		// GameplayUnderway is static and survives match reloads, so the event fires only on
		// entering gameplay from outside it, for example after ExitToMenu.
		if (!GameplayUnderway)
		{
			GameplayUnderway = true;
			onGameplayUnderway?.Invoke();
		}
	}

	private void Start()
	{
		H.Assert(prefabs != null);

		// StartNextTurn advances this index before using it, so the first player is the one after
		// this random index.
		_curPlayerI = UnityEngine.Random.Range(0, _players.Length);
		StartCoroutine(StartNextTurn());
		Kubb.onKnocked += KubbKnocked;
		King.onKnocked += KingKnocked;
	}

	private void Update()
	{
		// Input is ignored once the king falls, after game over, or before the first turn has
		// begun.
		if (_kingKnocked || _isGameOver || _curPlayer == null)
			return;

		if (_curPlayer.Mode == PlayerMode.Waiting && Input.GetButtonDown("Fire1"))
			StartCoroutine(ProvideNextBaton());
	}

	private void OnDestroy()
	{
		Kubb.onKnocked -= KubbKnocked;
		King.onKnocked -= KingKnocked;
	}

	private IEnumerator StartNextTurn()
	{
		yield return new WaitForEndOfFrame();

		// Moves the handlers from the previous player to the next, so only the current player's
		// throws drive settling.
		if (_curPlayer != null)
		{
			_curPlayer.onBatonPowering -= Powering;
			_curPlayer.onBatonThrown -= AfterThrow;
		}

		_curPlayerI = (_curPlayerI + 1) % _players.Length;
		_curPlayer = _players[_curPlayerI];
		onTurnStart?.Invoke(_curPlayer, _curPlayerI);

		// A player with no kubbs left must aim at the king, so a different start sound plays.
		if (_remainingKubbs[_curPlayer].Count == 0)
			Sounds.TargetKing.Play();
		else
			Sounds.TurnStart.Play();

		DoCurPlayerGlow();
		// Works on a copy so that handing out batons leaves the serialized list whole for later
		// turns.
		_batonsRemaining = _batonsPerTurn.ToList();
		_curPlayer.onBatonPowering += Powering;
		_curPlayer.onBatonThrown += AfterThrow;
	}

	private void StartThrow()
	{
		_curPlayer.TakeBaton(_batonsRemaining[0]);
		_batonsRemaining.RemoveAt(0);
	}

	private void Powering()
	{
		ThrowUnderway = true;
		onThrowUnderway?.Invoke();
	}

	private void AfterThrow() => _waitingToSettle = true;

	private IEnumerator ProvideNextBaton()
	{
		yield return new WaitForEndOfFrame();
		if (_batonsRemaining.Count != 0)
			StartThrow();
	}

	private IEnumerator Settled()
	{
		if (_isGameOver)
			yield break;

		// After two frames the set is checked again. If objects registered meanwhile, this run
		// stops while _waitingToSettle stays true, and the next ClearMovingObject that empties the
		// set starts a new check.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		if (_movingObjects.Count != 0)
			yield break;

		// If the player is already powering the next throw, the throw state stays on.
		if (_curPlayer.Mode != PlayerMode.Powering)
		{
			ThrowUnderway = false;
			onThrowUnderway?.Invoke();
		}

		// Clearing runs first. If it starts something moving, _waitingToSettle goes back on and
		// the result waits for a later settle.
		if (_kingKnocked)
		{
			_waitingToSettle = false;
			onClear?.Invoke();
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();

			if (_movingObjects.Count != 0)
			{
				_waitingToSettle = true;
				yield break;
			}

			// Knocking the king wins only for a player whose kubbs are all down. Otherwise every
			// other player wins.
			if (Instance._remainingKubbs[Instance._curPlayer].Count == 0)
			{
				foreach (var player in _players)
					if (player != _curPlayer)
						player.Lose();

				_curPlayer.Win();
				_curPlayer.StartGlow();
				Sounds.Win.Play();
			}
			else
			{
				foreach (var player in _players)
					if (player != _curPlayer)
					{
						player.Win();
						player.StartGlow();
					}

				_curPlayer.Lose();
				Sounds.Lose.Play();
			}

			Instance._isGameOver = true;
			onGameOver?.Invoke();
			yield break;
		}

		_alreadyKnockedOneOfOwn = false;
		_waitingToSettle = false;
		var isNextTurn = _curPlayer.Mode == PlayerMode.Waiting && _batonsRemaining.Count == 0;
		// With _alwaysEndTurn set, a clear happens after every settled throw, but the turn passes
		// only when isNextTurn holds.
		if (isNextTurn || _alwaysEndTurn)
		{
			onClear?.Invoke();
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();

			if (_movingObjects.Count != 0)
			{
				_waitingToSettle = true;
				yield break;
			}
		}

		if (isNextTurn)
			StartCoroutine(StartNextTurn());
		else if (_curPlayer.Mode != PlayerMode.Powering)
			DoCurPlayerGlow();
	}

	/// <summary>
	/// The current player glows along with its targets: its remaining kubbs, or every registered
	/// king once none are left.
	/// </summary>
	private void DoCurPlayerGlow()
	{
		_curPlayer.StartGlow();

		var kubbs = _remainingKubbs[_curPlayer];
		if (kubbs.Count == 0)
		{
			foreach (var king in _kings)
				king.StartGlow();
		}
		else
		{
			foreach (var kubb in kubbs)
				kubb.StartGlow();
		}
	}

	private void KubbKnocked(Kubb kubb, Player player)
	{
		if (_isGameOver)
			return;

		// A kubb reported with no player only plays the negative sound and changes no set.
		if (player == null)
		{
			Sounds.Negative.Play();
			return;
		}

		var remainingKubbs = _remainingKubbs[player];
		remainingKubbs.Remove(kubb);
		if (player == _curPlayer)
		{
			// If the player's last kubb falls while a throw is in progress or batons remain, the
			// king becomes the target now. If it falls after the player is waiting with no batons
			// left, a positive sound plays here and the king sound comes at that player's next
			// turn start.
			if (!_kingKnocked && remainingKubbs.Count == 0 &&
				(_curPlayer.Mode != PlayerMode.Waiting || _batonsRemaining.Count != 0))
			{
				Sounds.TargetKing.Play();
				_curPlayer.uptoKing = true;
			}
			else
			{
				// The first own kubb in a settle cycle plays Positive1 and later ones play
				// Positive2. Settled resets the flag.
				if (_alreadyKnockedOneOfOwn)
				{
					Sounds.Positive2.Play();
				}
				else
				{
					_alreadyKnockedOneOfOwn = true;
					Sounds.Positive1.Play();
				}
			}
		}
		else
			Sounds.Negative.Play();
	}

	private void KingKnocked()
	{
		_kingKnocked = true;
		// Marks the throw as already scored, so kubbs that fall afterwards play Positive2.
		_alreadyKnockedOneOfOwn = true;
		Sounds.KingKnocked.Play();
	}
}
