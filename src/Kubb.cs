/*
 * Kubb pieces belong to a player set in the inspector. On Start they register with GameController
 * and subscribe StopGlow to onThrowUnderway, unsubscribing in OnDestroy. StartGlow and StopGlow
 * fire each glow trigger only on a state change, and KnockedOver raises onKnocked, arms
 * DestroyOnClear and plays the knocked animation.
 */
using System;
using UnityEngine;

public class Kubb : MonoBehaviour
{
    [SerializeField]
    private Player _kubber;

    [SerializeField]
    private Animator _glow;

    public static Action<Kubb, Player> onKnocked;

    private bool _glowing;

    public void StartGlow()
    {
        if (_glowing)
        {
            return;
        }
        _glowing = true;
        _glow.SetTrigger("GlowStart");
    }

    private void Start()
    {
        // Without an owner the piece neither registers nor listens for throws.
        if (_kubber == null)
        {
            return;
        }
        GameController.RegisterKubb(_kubber, this);
        GameController.onThrowUnderway += StopGlow;
    }

    private void OnDestroy()
    {
        GameController.onThrowUnderway -= StopGlow;
    }

    private void KnockedOver()
    {
        onKnocked?.Invoke(this, _kubber);
        GetComponent<DestroyOnClear>().active = true;
        GetComponent<Animator>().SetBool("Knocked", true);
    }

    private void StopGlow()
    {
        if (!_glowing)
        {
            return;
        }
        _glowing = false;
        _glow.SetTrigger("GlowStop");
    }
}
