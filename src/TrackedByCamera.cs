/*
 * Registers this object with GameController while enabled and clears it when disabled;
 * OnStoppedMoving can destroy just this component.
 */
using UnityEngine;

public class TrackedByCamera : MonoBehaviour {

    [SerializeField]
    private bool _destroyOnStopMoving;

    private void OnEnable() {
        GameController.RegisterTrackedByCamera(this);
    }

    private void OnDisable() {
        GameController.ClearTrackedByCamera(this);
    }

    private void OnStoppedMoving() {
        if (_destroyOnStopMoving) {
            Destroy(this);
        }
    }
}
