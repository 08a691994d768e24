/*
 * Caps the frame rate at 60 in Awake, then loads the menu through SceneLoader.
 */
using UnityEngine;

public class PreGame : MonoBehaviour
{
    [SerializeField]
    private GameObject[] _preventStripping;

    private void Awake()
    {
        Application.targetFrameRate = 60;
    }

    private void Start()
    {
        SceneLoader.Load(C.GameDataMenu, null);
    }
}
