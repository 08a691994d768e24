/*
 * Serves the game's audio from one persistent prefab instance. Init loads and instantiates the
 * "Sounds" resource when the game loads, and Awake makes the first instance the shared one behind
 * the static accessors, destroying any later copies. Awake also turns the inspector list of
 * collision sounds into a lookup by heaviness and the two material names, which GetCollision
 * reads. Start restores the music and sound toggles from PlayerPrefs and mirrors GameController's
 * gameplay and throw states into animator flags.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class Sounds : MonoBehaviour {

    // Super-hacky public API that's connected to this as a prefab.
    [RuntimeInitializeOnLoadMethod]
    static void Init() {
        Instantiate(Resources.Load<GameObject>("Sounds"));
    }

    /// <summary>
    /// Each accessor reads the shared instance _i, so it throws a NullReferenceException if called
    /// before Awake has assigned it.
    /// </summary>
    static public AudioSource ButtonDown { get { return _i._buttonDown; } }
    static public AudioSource ButtonUp { get { return _i._buttonUp; } }
    static public AudioSource GrabBaton { get { return _i._grabBaton; } }
    static public AudioSource KingKnocked { get { return _i._kingKnocked; } }
    static public AudioSource Lose { get { return _i._lose; } }
    static public AudioSource Negative { get { return _i._negative; } }
    static public AudioSource Positive1 { get { return _i._positive1; } }
    static public AudioSource Positive2 { get { return _i._positive2; } }
    static public AudioSource Powering { get { return _i._powering; } }
    static public AudioSource TargetKing { get { return _i._targetKing; } }
    static public AudioSource ThrowSoft { get { return _i._throwSoft; } }
    static public AudioSource ThrowStrong { get { return _i._throwStrong; } }
    static public AudioSource TurnStart { get { return _i._turnStart; } }
    static public AudioSource Win { get { return _i._win; } }

    // Don't call these too early (by, say, sticking them in the editor), or the
    // PlayerPrefs will not be loaded.
    static public bool MusicOn {
        get { return _musicOn; }
        // Stores the choice as 1 or 0 in PlayerPrefs and sets the mixer's exposed "volume"
        // parameter to 0 when on or to C.SoundOffVolume when off.
        set {
            _musicOn = value;
            PlayerPrefs.SetInt("MusicOn", value ? 1 : 0);
            _i._bgmMixer.SetFloat("volume", _musicOn ? 0f : C.SoundOffVolume);
        }
    }
    static public bool SoundOn {
        get { return _soundOn; }
        set {
            _soundOn = value;
            PlayerPrefs.SetInt("SoundOn", value ? 1 : 0);
            _i._sfxMixer.SetFloat("volume", _soundOn ? 0f : C.SoundOffVolume);
        }
    }

    /// <summary>
    /// Sounds are matched by material name, not object identity; because Awake stores both orders
    /// of each pair, (heavy, A, B) and (heavy, B, A) find the same source. A pair with no entry
    /// throws instead of returning null.
    /// </summary>
    static public AudioSource GetCollision(bool isHeavy, PhysicsMaterial2D mat1, PhysicsMaterial2D mat2) {
        Tuple<bool, string, string> t = Tuple.Create(isHeavy, mat1.name, mat2.name);
        if (!_collisions.ContainsKey(t)) {
            throw new Exception($"Missing collision: (heavy: {t.Item1}, {t.Item2}, {t.Item3}");
        }
        return _collisions[t];
    }

    private static Sounds _i;
    private static bool _musicOn;
    private static bool _soundOn;

    [SerializeField]
    private AudioSource _buttonDown;
    [SerializeField]
    private AudioSource _buttonUp;
    [SerializeField]
    private AudioSource _grabBaton;
    [SerializeField]
    private AudioSource _kingKnocked;
    [SerializeField]
    private AudioSource _lose;
    [SerializeField]
    private AudioSource _negative;
    [SerializeField]
    private AudioSource _positive1;
    [SerializeField]
    private AudioSource _positive2;
    [SerializeField]
    private AudioSource _powering;
    [SerializeField]
    private AudioSource _targetKing;
    [SerializeField]
    private AudioSource _throwSoft;
    [SerializeField]
    private AudioSource _throwStrong;
    [SerializeField]
    private AudioSource _turnStart;
    [SerializeField]
    private AudioSource _win;

    [SerializeField]
    private AudioMixer _bgmMixer;
    [SerializeField]
    private AudioMixer _sfxMixer;

    /// <summary>
    /// One inspector row: an audio source, the two materials it plays for and whether the hit is
    /// heavy; Awake reads it through the getters.
    /// </summary>
    [Serializable]
    class CollisionSound {
        public AudioSource Audio { get { return _audioSource; } }
        public PhysicsMaterial2D Mat1 { get { return _mat1; } }
        public PhysicsMaterial2D Mat2 { get { return _mat2; } }
        public bool IsHeavy { get { return _isHeavy; } }

        // To make it easier to layout in the editor, since each would otherwise
        // get a separate line.
        [SerializeField]
        private AudioSource _audioSource;
        [SerializeField]
        private PhysicsMaterial2D _mat1;
        [SerializeField]
        private PhysicsMaterial2D _mat2;
        [SerializeField]
        private bool _isHeavy;
    }

    [SerializeField]
    private CollisionSound[] _collisionSounds;

    [SerializeField]
    private AudioSource _bgmGameplay;
    [SerializeField]
    private AudioSource _bgmThrow;

    private static Dictionary<Tuple<bool, string, string>, AudioSource> _collisions;

    private Animator _animator;

    private void Awake() {
        // Any later instance destroys itself so _i keeps the first one, which survives scene
        // loads.
        if (_i != null) {
            Destroy(gameObject);
            return;
        }
        _i = this;
        DontDestroyOnLoad(gameObject);

        _collisions = _collisionSounds.Aggregate(
            new Dictionary<Tuple<bool, string, string>, AudioSource> { },
            (dict, sound) => {
                // Assignment rather than Add lets a later row with the same key replace an earlier
                // one instead of throwing. When both materials are the same, the reversed key
                // would be identical, so it is stored once.
                dict[Tuple.Create(sound.IsHeavy, sound.Mat1.name, sound.Mat2.name)
                    ] = sound.Audio;
                if (sound.Mat1 != sound.Mat2) {
                    dict[Tuple.Create(sound.IsHeavy, sound.Mat2.name, sound.Mat1.name)
                        ] = sound.Audio;
                }
                return dict;
            });

        _animator = GetComponent<Animator>();
    }

    private void Start() {
        // Missing keys default to 1, so music and sound start on; going through the setters also
        // applies the mixer volumes and writes the values back.
        MusicOn = PlayerPrefs.GetInt("MusicOn", 1) == 1;
        SoundOn = PlayerPrefs.GetInt("SoundOn", 1) == 1;
        GameController.onGameplayUnderway += UpdateGameplay;
        // Called once directly so the animator matches the current state, not just later changes.
        UpdateGameplay();
        GameController.onThrowUnderway += UpdateThrow;
    }

    private void OnDestroy() {
        GameController.onGameplayUnderway -= UpdateGameplay;
        GameController.onThrowUnderway -= UpdateThrow;
    }

    private void UpdateGameplay() {
        _animator.SetBool("GameplayUnderway", GameController.GameplayUnderway);
    }

    private void UpdateThrow() {
        _animator.SetBool("ThrowUnderway", GameController.ThrowUnderway);
    }
}
