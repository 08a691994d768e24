/*
 * Sets this object's SpriteMask front and back sorting layers at Awake from the layer names given
 * in the inspector.
 */
using UnityEngine;

public class SpriteMaskSortingLayerHack : MonoBehaviour {

    [SerializeField]
    private string _frontLayer = "Default";
    [SerializeField]
    private string _backLayer = "Default";

    private void Awake() {
        SpriteMask mask = GetComponent<SpriteMask>();
        mask.frontSortingLayerID = SortingLayer.NameToID(_frontLayer);
        mask.backSortingLayerID = SortingLayer.NameToID(_backLayer);
    }
}
