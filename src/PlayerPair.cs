/*
 * Serializable left and right bundle objects for one character; Menu sets each side's input key.
 */
using System;
using UnityEngine;

[Serializable]
public class PlayerPair
{
    [SerializeField]
    private ObjectFromBundle _left;
    [SerializeField]
    private ObjectFromBundle _right;

    public ObjectFromBundle Left => _left;

    public ObjectFromBundle Right => _right;
}
