/*
 * A king piece registers with the game controller and glows on request until a throw starts. It
 * mirrors movement messages into its animator and raises the static onKnocked event when it
 * receives KnockedOver.
 */
using System;
using UnityEngine;

public class King : MonoBehaviour
{
	public static Action onKnocked;
	[SerializeField] private Animator _glow;
	private Animator _animator;
	private bool _glowing;

	public void StartGlow()
	{
		// The flag keeps repeated StartGlow calls from firing the trigger again.
		if (_glowing)
			return;
		_glowing = true;
		_glow.SetTrigger("GlowStart");
	}

	private void Start()
	{
		GameController.RegisterKing(this);
		GameController.onThrowUnderway += StopGlow;
		_animator = GetComponent<Animator>();
	}

	private void OnDestroy() => GameController.onThrowUnderway -= StopGlow;
	private void OnStartedMoving() => _animator.SetBool("Moving", true);
	private void OnStoppedMoving() => _animator.SetBool("Moving", false);
	private void KnockedOver() => onKnocked?.Invoke();

	private void StopGlow()
	{
		if (!_glowing)
			return;
		_glowing = false;
		_glow.SetTrigger("GlowStop");
	}
}
