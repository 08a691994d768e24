/*
 * Lists the three modes a player can be in: swinging, powering, waiting.
 */
using UnityEngine;

public enum PlayerMode {
    Swinging,
    Powering,
    Waiting,
}
