/*
 * Drives one player's throw. Init must run before Start and wires animator, arm, baton point and
 * glow. TakeBaton attaches a baton copy and enters Swinging, where FixedUpdate swings the arm.
 * Pressing Fire1 enters Powering with the swing direction captured; holding grows power, and
 * releasing or hitting the maximum launches the baton and returns to Waiting. Events announce
 * grab, powering and throw; the glow stops when GameController signals a throw underway.
 */
using System;
using UnityEngine;

public class Player : MonoBehaviour
{
    [SerializeField]
    private bool _isLeft;

    public bool uptoKing;

    private PlayerMode _mode;
    private bool _initd;
    private int _orientation;
    private Animator _animator;
    private Transform _throwingArm;
    private Transform _batonPoint;
    private Animator _glow;

    private float _baseThrowArmZRotation;
    private float _rotationOffset;

    private bool _glowing;

    private Transform _baton;
    private Vector3 _batonPrevPos;
    private Vector3 _batonMomentum;
    private Transform _powerIndicator;
    private float _power;

    public event Action onBatonGrabbed;
    public event Action onBatonPowering;
    public event Action onBatonThrown;

    public bool HasWon { get; private set; }

    public PlayerMode Mode
    {
        get => _mode;
        private set
        {
            _mode = value;
            // Powering leaves HoldingBaton unchanged, so it stays true from Swinging.
            switch (_mode)
            {
                case PlayerMode.Swinging:
                    _animator.SetBool("HoldingBaton", true);
                    break;
                case PlayerMode.Waiting:
                    _animator.SetBool("HoldingBaton", false);
                    break;
            }
        }
    }

    public void Init(Animator animator, Transform throwingArm, Transform batonPoint, Animator glow, float rotationOffset)
    {
        H.Assert(!_initd);
        _initd = true;
        // The left player gets -1 so its swing is mirrored.
        _orientation = _isLeft ? -1 : 1;
        _animator = animator;
        _throwingArm = throwingArm;
        _batonPoint = batonPoint;
        _glow = glow;
        // The rest pose angle is kept so the swing is an offset from it.
        _baseThrowArmZRotation = _throwingArm.localRotation.eulerAngles.z;
        _rotationOffset = rotationOffset;
            
        Mode = PlayerMode.Waiting;
    }

    public void StartGlow()
    {
        if (_glowing)
        {
            return;
        }
        _glowing = true;
        _glow.SetTrigger("GlowStart");
    }

    public void TakeBaton(GameObject baton)
    {
        _baton = Instantiate(baton, _batonPoint).transform;
        Mode = PlayerMode.Swinging;
        Sounds.GrabBaton.Play();
        onBatonGrabbed?.Invoke();
    }

    public void Lose()
    {
        _animator.SetBool("HasLost", true);
    }

    public void Win()
    {
        HasWon = true;
        _animator.SetBool("HasWon", true);
    }

    private void Start()
    {
        H.Assert(_initd);
        GameController.onThrowUnderway += StopGlow;
    }

    private void FixedUpdate()
    {
        if (Mode != PlayerMode.Swinging)
        {
            return;
        }
        // Recorded before the arm turns, so the gap to the baton position in Update is the last
        // swing step, later used as the throw direction.
        _batonPrevPos = _baton.position;
        // The arm oscillates by plus or minus the rotation factor around base plus offset.
        _throwingArm.localRotation = Quaternion.Euler(0, 0, _baseThrowArmZRotation + _orientation * (_rotationOffset + C.ThrowRotationFactor * Mathf.Sin(Time.time * C.ThrowRotationSpeed)));
    }

    private void Update()
    {
        // No input is taken once the king is knocked or the game is over.
        if (GameController.IsKingKnocked || GameController.IsGameOver)
        {
            return;
        }
        switch (Mode)
        {
            case PlayerMode.Swinging:
                if (Input.GetButtonDown("Fire1"))
                {
                    _batonMomentum = _baton.position - _batonPrevPos;
                    // Unparented so the baton stops following the arm while power builds.
                    _baton.SetParent(null);
                    _powerIndicator = Instantiate(
                        C.PowerIndicator,
                        _baton.position,
                        Quaternion.Euler(0, 0, Vector2.SignedAngle(Vector2.right, _batonMomentum))
                    ).transform;
                    _power = C.ThrowMinPower;
                    _powerIndicator.localScale = Vector3.one * _power;
                    Sounds.Powering.Play();
                    Mode = PlayerMode.Powering;
                    onBatonPowering?.Invoke();
                }
                break;

            case PlayerMode.Powering:
                bool release = false;
                if (Input.GetButton("Fire1"))
                {
                    // Power grows linearly while held; reaching the maximum clamps it and forces
                    // release.
                    _power += Time.deltaTime * C.ThrowPowerPerSecond;
                    if (_power >= C.ThrowMaxPower)
                    {
                        _power = C.ThrowMaxPower;
                        release = true;
                    }
                    if (_powerIndicator != null)
                    {
                        _powerIndicator.localScale = Vector3.one * _power;
                    }
                }
                else
                {
                    release = true;
                }

                if (release)
                {
                    var batonRigi = _baton.gameObject.GetComponent<Rigidbody2D>();
                    batonRigi.bodyType = RigidbodyType2D.Dynamic;
                    // Force is scaled by mass, so the launch speed depends on power, not on the
                    // baton's mass.
                    batonRigi.AddForce(_batonMomentum.normalized * (batonRigi.mass * C.ThrowForceConstant * _power));
                    var moveable = _baton.GetComponent<Moveable>();
                    // Moving tracking, camera tracking and clearing are enabled only once the
                    // baton is in flight.
                    moveable.enabled = true;
                    moveable.SetMoving();
                    _baton.GetComponent<TrackedByCamera>().enabled = true;
                    _baton.GetComponent<DestroyOnClear>().active = true;
                    // The reference is dropped so the next TakeBaton starts fresh.
                    _baton = null;
                    if (_powerIndicator != null)
                    {
                        _powerIndicator.GetComponent<PowerIndicator>().FadeOut();
                    }
                    Mode = PlayerMode.Waiting;
                    Sounds.Powering.Stop();
                    // The strong sound plays above the midpoint of minimum and maximum power.
                    if (_power > (C.ThrowMaxPower + C.ThrowMinPower) / 2)
                    {
                        Sounds.ThrowStrong.Play();
                    } else
                    {
                        Sounds.ThrowSoft.Play();
                    }
                    onBatonThrown?.Invoke();
                }
                break;
        }
    }

    private void OnDestroy()
    {
        GameController.onThrowUnderway -= StopGlow;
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
