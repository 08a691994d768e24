/*
 * On pointer click, loads the configured scene through SceneLoader together with the listed bundle
 * objects.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SceneChangeButton : MonoBehaviour, IPointerClickHandler
{
    [SerializeField]
    private GameData _scene;
    [SerializeField]
    private ObjectFromBundle[] _objects;

    public void OnPointerClick(PointerEventData eventData)
    {
        SceneLoader.Load(_scene, _objects);
    }
}
