/*
 * Keeps an orthographic camera framing a base rectangle around its start position plus every
 * object GameController tracks, recomputed every frame. Awake records the inset base corners and
 * the screen ratio. Update refreshes the ratio on resize, then UpdateSizeAndLocation takes the
 * bounding box of all points, smooths each edge through UpdateExtent, and sets size and centre.
 * Edges widen at once but move back inward only after a delay and at a limited speed.
 */
using System.Linq;
using UnityEngine;

public class MainCamera : MonoBehaviour
{
    [SerializeField]
    private float _top = 4.5f;
    [SerializeField]
    private float _topPadding = 1;
    [SerializeField]
    private float _bot = -4.5f;
    [SerializeField]
    private float _botPadding = 1;
    [SerializeField]
    private float _right = 8;
    [SerializeField]
    private float _rightPadding = 1;
    [SerializeField]
    private float _left = -8;
    [SerializeField]
    private float _leftPadding = 1;

    private Vector3 _basePosition;

    private float _ratioToFit;
    private Camera _camera;

    private float _prevScreenWidth;
    private float _prevScreenHeight;
    private float _horizontalUnitsPerSize;

    private float _prevTop;
    private float _prevBot;
    private float _prevRight;
    private float _prevLeft;

    private float _topReturnAt;
    private float _rightReturnAt;
    private float _botReturnAt;
    private float _leftReturnAt;

    private Vector3[] _baseBoundaryPoints;

    private void Awake()
    {
        _basePosition = transform.localPosition;
        _camera = GetComponent<Camera>();

        float hExtent = (_right - _left);
        float vExtent = (_top - _bot);

        _ratioToFit = hExtent / vExtent;
        // The corners are inset by the padding because UpdateSizeAndLocation adds it back: with
        // the defaults the top-right corner is base + (8 - 1, 4.5 - 1), so the view spans 16 by 9
        // units around the base.
        _baseBoundaryPoints = new Vector3[]
        {
            new Vector3(_basePosition.x + hExtent / 2 - _rightPadding, _basePosition.y + vExtent / 2 - _topPadding, _basePosition.z),
            new Vector3(_basePosition.x - hExtent / 2 + _leftPadding, _basePosition.y - vExtent / 2 + _botPadding, _basePosition.z),
        };

        UpdateScreenRatio();
        // The initial pass skips smoothing so the edges snap straight to the computed box.
        UpdateSizeAndLocation(true);
    }

    private void Update()
    {
        if (Screen.width != _prevScreenWidth || Screen.height != _prevScreenHeight)
        {
            UpdateScreenRatio();
        }
        UpdateSizeAndLocation();
    }

    private void UpdateScreenRatio()
    {
        _prevScreenWidth = Screen.width;
        _prevScreenHeight = Screen.height;

        float ratio = _prevScreenWidth / _prevScreenHeight;
        // Visible width equals orthographic size times aspect times 2, so this stores horizontal
        // units per unit of size.
        _horizontalUnitsPerSize = ratio * 2;
    }

    private void UpdateSizeAndLocation(bool isInitial = false)
    {
        // Before a GameController exists only the base corners count; Union also drops duplicate
        // points.
        var boundaryPoints = GameController.Instance == null
            ? _baseBoundaryPoints
            : GameController.TrackedByCamera.Select(d => d.transform.position).Union(_baseBoundaryPoints);

        float top = boundaryPoints.Select(d => d.y).Max() + _topPadding;
        float bot = boundaryPoints.Select(d => d.y).Min() - _botPadding;
        float right = boundaryPoints.Select(d => d.x).Max() + _rightPadding;
        float left = boundaryPoints.Select(d => d.x).Min() - _leftPadding;

        if (!isInitial)
        {
            UpdateExtent(ref top, 1, ref _prevTop, ref _topReturnAt);
            UpdateExtent(ref right, 1, ref _prevRight, ref _rightReturnAt);
            UpdateExtent(ref bot, -1, ref _prevBot, ref _botReturnAt);
            UpdateExtent(ref left, -1, ref _prevLeft, ref _leftReturnAt);
        }

        float hExtent = right - left;
        float vExtent = top - bot;
        // Size is the larger of what height and width need: a 16 by 9 box on a 4:3 screen (about
        // 2.67 units per size) gets max(4.5, 6) = 6.
        _camera.orthographicSize = Mathf.Max(vExtent / 2, hExtent / _horizontalUnitsPerSize);
        transform.localPosition = new Vector3(
            (right + left) / 2,
            (top + bot) / 2,
            _basePosition.z);
    }

    /// <summary>
    /// direction is 1 for top and right and -1 for bottom and left, so the first test is true when
    /// the edge moves outward; that is taken at once and restarts the delay, while an inward move
    /// holds the old edge until the delay passes.
    /// </summary>
    private void UpdateExtent(ref float bound, int direction, ref float curPos, ref float returnAt)
    {
        if (bound * direction >= curPos * direction)
        {
            returnAt = Time.time + C.CameraBoundaryReturnDelay;
            curPos = bound;
        } else if (Time.time > returnAt)
        {
            float candidatePos = curPos - C.CameraBoundaryReturnPerSecond * direction * Time.deltaTime;
            // After the delay the edge creeps inward but never past the new bound: a top edge at 6
            // wanting 4, at 2 units per second over 0.5 s, moves to max(4, 5) = 5.
            bound = direction == 1 ? Mathf.Max(bound, candidatePos) : Mathf.Min(bound, candidatePos);
            curPos = bound;
        } else
        {
            bound = curPos;
        }
    }
}
