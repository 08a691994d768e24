/*
 * Shows a baton sprite and drives its Animator through grabbed, thrown and available states using
 * two boolean parameters; Init supplies the sprite and is checked once before Start via the _initd
 * flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameplayUiBatonIndicator : MonoBehaviour {
    [SerializeField]
    private Image _batonImage;

    private bool _initd;
    private Animator _animator;

    public void Init(Sprite sprite) {
        H.Assert(!_initd);
        _initd = true;
        _batonImage.sprite = sprite;
    }

    public void Grabbed() {
        _animator.SetBool("IsGrabbed", true);
    }

    /// <summary>
    /// Clears IsGrabbed while setting IsThrown so both flags are never set together; Available
    /// later clears IsThrown.
    /// </summary>
    public void Thrown() {
        _animator.SetBool("IsGrabbed", false);
        _animator.SetBool("IsThrown", true);
    }

    public void Available()  {
        _animator.SetBool("IsThrown", false);
    }

    private void Awake() {
        _animator = GetComponent<Animator>();
    }

    private void Start() {
        H.Assert(_initd);
    }
}
