/*
 * Walks the first player to start a turn through hints: grab the baton, knock a kubb, reach
 * uptoKing. Each step subscribes the handler for the next event and removes the previous one, so
 * _step always tells Disconnect which single handler to remove. A knock by another player hides
 * the hint and shows a wrong-kubb message until Update restores it. On game over all hints are
 * hidden and the win or lose panel is shown.
 */
using System.Collections;
using UnityEngine;

public class Tutorial : MonoBehaviour {

    [SerializeField]
    private Animator _step1;
    [SerializeField]
    private Animator _step2;
    [SerializeField]
    private Animator _step3;
    [SerializeField]
    private Animator _step4;
    [SerializeField]
    private Animator _wrongKubb;
    [SerializeField]
    private Animator _lose;
    [SerializeField]
    private Animator _win;

    private Player _player;

    // Step sequence:
    // 0 - Not a tutorial or not started.
    // 1 - (Turn Start) Grab the Baton.
    // 2 - (Baton Grabbed) King Target.
    // 3 - (Target) Hit the Kubb.
    // 4 - (Kubb thrown) Knock down kings bit.
    // 5 - Game won/lost.
    private int _step;

    /// <summary>
    /// Time after which Update hides the wrong-kubb message and brings back the step hint;
    /// PositiveInfinity means nothing is pending, since Time.time never exceeds it.
    /// </summary>
    private float _resetStepAfter;
    /// <summary>
    /// Makes Disconnect run only once, whether reached from End or OnDestroy.
    /// </summary>
    private bool _disconnected;

    private void Start() {
        _resetStepAfter = float.PositiveInfinity;
        GameController.onGameOver += End;
        GameController.onTurnStart += Step1;
    }

    private void Update() {
        if (Time.time > _resetStepAfter) {
            _resetStepAfter = float.PositiveInfinity;
            if (_step == 3) {
                _step3.SetBool("Visible", true);
            } else {
                _step4.SetBool("Visible", true);
            }
            _wrongKubb.SetBool("Visible", false);
        }
    }

    private void OnDestroy() {
        Disconnect();
    }

    private void Disconnect() {
        if (_disconnected) {
            return;
        }
        _disconnected = true;
        GameController.onGameOver -= End;
        if (_step == 0) {
            DisconnectStep0();
        } else if (_step == 1) {
            DisconnectStep1();
        } else if (_step == 2) {
            DisconnectStep2();
        } else if (_step == 3) {
            DisconnectStep3();
        } else if (_step == 4) {
            DisconnectStep4();
        }
    }

    private void DisconnectStep0() {
        GameController.onTurnStart -= Step1;
    }

    private void Step1(Player player, int playerI) {
        // Only the first turn start is used; its player becomes the one the tutorial follows.
        DisconnectStep0();
        _player = player;
        _step = 1;
        _step1.SetBool("Visible", true);
        _player.onBatonGrabbed += Step2;
    }

    private void DisconnectStep1() {
        _player.onBatonGrabbed -= Step2;
    }

    private void Step2() {
        DisconnectStep1();
        _step = 2;
        _step1.SetBool("Visible", false);
        _step2.SetBool("Visible", true);
        Kubb.onKnocked += Step3;
    }

    private void DisconnectStep2() {
        Kubb.onKnocked -= Step3;
    }

    private void Step3(Kubb kubb, Player player) {
        if (_step == 2) {
            DisconnectStep2();
            _step = 3;
            _step2.SetBool("Visible", false);
            _step3.SetBool("Visible", true);
            // DisconnectStep2 just removed this same handler, so it is added back to handle the
            // knocks that follow.
            Kubb.onKnocked += Step3;
        } else {
            MaybeWrongKubb(kubb, player);
            if (player == _player) {
                StartCoroutine(CheckForUptoKing());
            }
        }
    }

    private void DisconnectStep3() {
        Kubb.onKnocked -= Step3;
    }

    private IEnumerator CheckForUptoKing() {
        yield return new WaitForEndOfFrame();  // Hack: uptoKing is computed later in the frame.
        // _step is checked again because several knocks can each start a coroutine; once the first
        // calls Step4, _step is 4 and the rest do nothing.
        if (_step == 3 && _player.uptoKing) {
            Step4();
        }
    }

    private void Step4() {
        DisconnectStep3();
        _step = 4;
        _step3.SetBool("Visible", false);
        _step4.SetBool("Visible", true);
        _wrongKubb.SetBool("Visible", false);
        _resetStepAfter = float.PositiveInfinity;
        Kubb.onKnocked += MaybeWrongKubb;
    }

    private void DisconnectStep4() {
        Kubb.onKnocked -= MaybeWrongKubb;
    }

    private void MaybeWrongKubb(Kubb kubb, Player player) {
        if (player != _player) {
            (_step == 3 ? _step3 : _step4).SetBool("Visible", false);
            _wrongKubb.SetBool("Visible", true);
            // Used in steps 3 and 4; for example, a knock by another player at time 10 hides the
            // hint until Time.time passes 10 + C.TutorialResetStep3After.
            _resetStepAfter = Time.time + C.TutorialResetStep3After;
        }
    }

    private void End() {
        Disconnect();
        _step = 5;
        _step1.SetBool("Visible", false);
        _step2.SetBool("Visible", false);
        _step3.SetBool("Visible", false);
        _step4.SetBool("Visible", false);
        _wrongKubb.SetBool("Visible", false);
        // Cancels any pending reset so Update cannot bring a step hint back after the game ends.
        _resetStepAfter = float.PositiveInfinity;
        if (_player.HasWon) {
            _win.SetBool("Visible", true);
        } else {
            _lose.SetBool("Visible", true);
        }
    }
}
