/*
 * Menu button handlers. Info marks the tutorial as started and loads the tutorial scene with one
 * random character bound to player-one keys; Duel binds two random characters to player one and
 * two keys and hands them to GameController. The music and sound toggles flip Sounds flags and
 * mirror them into animator bools.
 */
using System.Linq;
using UnityEngine;

public class Menu : MonoBehaviour
{
    [SerializeField]
    private GameObject _quitButton;

    private Animator _animator;

    public void InfoButtonPressed()
    {
        PlayerPrefs.SetInt(C.PPTutorialStarted, 1);
        // Ordering by Random.value shuffles the list, so any character can be chosen.
        var character = C.CharactersAvailable.OrderBy(_ => Random.value).First();
        character.Left.key = "player1_left";
        character.Right.key = "player1_right";
        SceneLoader.Load(C.GameDataTutorial, new[] { character.Left, character.Right });
    }

    public void DuelButtonPressed()
    {
        // Take(2) after the shuffle gives two different list positions; with fewer than two
        // characters, randos[1] throws.
        var randos = C.CharactersAvailable.OrderBy(_ => Random.value).Take(2).ToArray();
        randos[0].Left.key = "player1_left";
        randos[0].Right.key = "player1_right";
        randos[1].Left.key = "player2_left";
        randos[1].Right.key = "player2_right";
        GameController.Prepare2Player(new[]
        {
            randos[0].Left,
            randos[0].Right,
            randos[1].Left,
            randos[1].Right,
        });
        GameController.Next2PlayerMatch();
    }

    public void MusicButtonPressed()
    {
        Sounds.MusicOn = !Sounds.MusicOn;
        _animator.SetBool("MusicOn", Sounds.MusicOn);
    }

    public void SoundButtonPressed()
    {
        Sounds.SoundOn = !Sounds.SoundOn;
        _animator.SetBool("SoundOn", Sounds.SoundOn);
    }

    public void QuitButtonPressed()
    {
        Application.Quit();
    }

    private void Awake()
    {
        _animator = GetComponent<Animator>();
        _animator.SetBool("MusicOn", Sounds.MusicOn);
        _animator.SetBool("SoundOn", Sounds.SoundOn);
        // The info button glows until the tutorial has been opened once.
        _animator.SetBool("InfoButtonGlow", PlayerPrefs.GetInt(C.PPTutorialStarted, 0) == 0);
        // Mobile builds lose the quit button.
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Destroy(_quitButton);
        }
    }
}
