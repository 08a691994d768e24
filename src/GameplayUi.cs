/*
 * Drives the match UI animator and, when the baton container is active, a row of baton indicators.
 * Indicators are built in reverse baton order. Each turn start moves the grab and throw handlers
 * to the new player and makes every indicator available again. Each throw advances a counter that
 * picks the next indicator from the end of the array.
 */
using System.Linq;
using UnityEngine;

public class GameplayUi : MonoBehaviour
{
	[SerializeField] private Transform _batonContainer;
	private Animator _animator;
	private bool _indicators;
	private GameplayUiBatonIndicator[] _batonIndicators;
	private int _batonsThrown;
	private Player _curPlayer;

	/// <summary>
	/// Counts from the end of the reversed array. With three batons, the first throw uses index 2,
	/// which holds the first baton's indicator.
	/// </summary>
	private GameplayUiBatonIndicator _baton =>
		_batonIndicators[_batonIndicators.Length - 1 - _batonsThrown];

	public void PlayButtonPressed() => GameController.Next2PlayerMatch();
	public void MenuButtonPressed() => GameController.ExitToMenu();

	private void Awake()
	{
		_animator = GetComponent<Animator>();
		// This is read once in Awake. An inactive container turns off all indicator handling for
		// this object's lifetime.
		_indicators = _batonContainer.gameObject.activeInHierarchy;
		GameController.onGameOver += GameOver;
		if (_indicators)
			GameController.onTurnStart += TurnPassed;
	}

	private void Start()
	{
		if (!_indicators)
			return;

		_batonIndicators = GameController.BatonsPerTurn
			.Reverse()
			.Select(baton =>
			{
				var ind = Instantiate(C.GameplayUiBatonIndicator, _batonContainer)
					.GetComponent<GameplayUiBatonIndicator>();
				ind.Init(baton.GetComponent<SpriteRenderer>().sprite);
				return ind;
			})
			.ToArray();
	}

	private void OnDestroy()
	{
		GameController.onGameOver -= GameOver;
		if (_indicators)
		{
			GameController.onTurnStart -= TurnPassed;
			if (_curPlayer != null)
			{
				_curPlayer.onBatonGrabbed -= BatonGrabbed;
				_curPlayer.onBatonThrown -= BatonThrown;
			}
		}
	}

	private void BatonGrabbed() => _baton.Grabbed();

	private void BatonThrown()
	{
		_baton.Thrown();
		_batonsThrown++;
	}

	private void TurnPassed(Player newPlayer, int newPlayerI)
	{
		if (_curPlayer != null)
		{
			_curPlayer.onBatonGrabbed -= BatonGrabbed;
			_curPlayer.onBatonThrown -= BatonThrown;
		}

		newPlayer.onBatonGrabbed += BatonGrabbed;
		newPlayer.onBatonThrown += BatonThrown;

		_animator.SetBool("IsPlayer2sTurn", newPlayerI == 1);
		if (_batonIndicators != null)
			foreach (var ind in _batonIndicators)
				ind.Available();
		_batonsThrown = 0;
		_curPlayer = newPlayer;
	}

	private void GameOver() => _animator.SetBool("IsGameOver", true);
}
