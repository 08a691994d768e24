/*
 * Replaces this placeholder with the GameController prefab under _key, copying local transform and
 * sibling slot. Unparenting first frees the slot for the clone, since Destroy takes effect later.
 */
using UnityEngine;

public class PrefabFromBundle : MonoBehaviour
{
    [SerializeField]
    private string _key;

    private void Start()
    {
        var go = Instantiate(GameController.prefabs[_key], transform.parent);
        go.transform.localPosition = transform.localPosition;
        go.transform.localRotation = transform.localRotation;
        go.transform.localScale = transform.localScale;

        int siblingIndex = transform.GetSiblingIndex();
        transform.SetParent(null);
        go.transform.SetSiblingIndex(siblingIndex);
        Destroy(gameObject);
    }
}
