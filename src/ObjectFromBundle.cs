/*
 * Serializable bundle name and local asset id, with a key SceneLoader uses to index the loaded
 * prefab.
 */
using System;
using UnityEngine;

[Serializable]
public class ObjectFromBundle
{
    public string key;

    [SerializeField]
    private string _bundle;
    [SerializeField]
    private string _localId;

    public string Bundle => _bundle;

    public string LocalId => _localId;
}
