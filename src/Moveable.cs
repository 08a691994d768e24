/*
 * Tracks whether a physics object is moving and reports it to GameController and other components.
 * Each FixedUpdate compares positions: leaving the allowed area starts Shrink, slow movement
 * lasting long enough clears moving, and faster movement sets it. SetMoving and ClearMoving
 * register or clear with GameController and send OnStartedMoving or OnStoppedMoving; clearing is
 * blocked for a while after each SetMoving unless forced. Shrinking scales the object down and
 * destroys it at zero.
 */
using UnityEngine;

public class Moveable : MonoBehaviour
{
    private Vector3 _prevPos;
    private bool _shrinking;
    private bool _moving;
    private float _lowMovementAt;
    private float _canClearAfter;

    public void SetMoving()
    {
        // The clear delay is pushed forward on every call, even when already moving.
        _canClearAfter = Time.time + C.MoveableCanClearAfter;
        if (_moving)
        {
            return;
        }
        _moving = true;
        GameController.RegisterMovingObject(gameObject);
        SendMessage("OnStartedMoving", SendMessageOptions.DontRequireReceiver);
    }

    public void Shrink()
    {
        if (_shrinking)
        {
            return;
        }
        _shrinking = true;
        GameController.ClearMovingObject(gameObject);
        var tracked = GetComponent<TrackedByCamera>();
        if (tracked != null)
        {
            Destroy(tracked);
        }
    }

    private void Start()
    {
        _prevPos = transform.position;
    }

    private void FixedUpdate()
    {
        if (_shrinking)
        {
            return;
        }

        var currPos = transform.position;

        if (currPos != _prevPos)
        {
            if (
                currPos.x < GameController.MoveableMinXPos ||
                currPos.x > GameController.MoveableMaxXPos ||
                currPos.y < GameController.MoveableMinYPos)
            {
                Shrink();
            }
            else if ((currPos - _prevPos).sqrMagnitude / Time.fixedDeltaTime <= C.MoveableLowMovementThreshold)
            {
                // Slow steps clear only once _lowMovementAt, reset by every fast step, has passed.
                if (Time.time > _lowMovementAt)
                {
                    ClearMoving();
                }
            }
            else
            {
                _lowMovementAt = Time.time + C.MoveableLowMovementPeriod;
                SetMoving();
            }
        }
        else if (_moving)
        {
            ClearMoving();
        }

        _prevPos = currPos;
    }

    private void Update()
    {
        if (!_shrinking)
        {
            return;
        }
        // From scale 1 the object reaches zero after the configured shrink time; only x is read,
        // so every axis ends up equal.
        float newScale = transform.localScale.x - Time.deltaTime / C.MoveableShrinkOver;
        if (newScale <= 0)
        {
            Destroy(gameObject);
        }
        else
        {
            transform.localScale = Vector3.one * newScale;
        }
    }

    private void OnDestroy()
    {
        // Forcing skips the delay so a destroyed object is always cleared from GameController.
        ClearMoving(true);
    }

    private void ClearMoving(bool force = false)
    {
        if (!_moving || (!force && Time.time < _canClearAfter))
        {
            return;
        }
        _moving = false;
        GameController.ClearMovingObject(gameObject);
        SendMessage("OnStoppedMoving", SendMessageOptions.DontRequireReceiver);
    }
}
