/*
 * Detects a piece falling over. The detector starts as a child of the piece and waits until it has
 * stayed still for the prepare time, then detaches and stays where it is. When the piece's
 * collider later leaves this trigger, it sends KnockedOver to the piece and destroys itself. It
 * also destroys itself once the piece's collider is gone.
 */
using UnityEngine;

public class KnockDetector : MonoBehaviour
{
	private Collider2D _targetCollider;
	private bool _waitingToSettle;
	private Vector3 _prevPos;
	private float _readyAt;

	private void Awake()
	{
		var parent = transform.parent;
		H.Assert(parent != null);
		_targetCollider = parent.GetComponentInParent<Collider2D>();
		H.Assert(_targetCollider != null);
		_waitingToSettle = true;
	}

	private void Start()
	{
		_prevPos = transform.position;
		_readyAt = Time.time + C.KnockDetectorPrepareTime;
	}

	private void Update()
	{
		if (_targetCollider == null)
		{
			Destroy(gameObject);
			return;
		}

		if (_waitingToSettle)
		{
			var curPos = transform.position;
			if (curPos != _prevPos)
			{
				_prevPos = curPos;
				// Any movement restarts the wait, so the detector detaches only after the piece
				// has come to rest.
				_readyAt = Time.time + C.KnockDetectorPrepareTime;
			}
			else if (Time.time >= _readyAt)
			{
				transform.SetParent(null);
				_waitingToSettle = false;
			}
		}
	}

	private void OnTriggerExit2D(Collider2D other)
	{
		if (!_waitingToSettle && other == _targetCollider)
		{
			other.gameObject.SendMessage("KnockedOver");
			Destroy(gameObject);
		}
	}
}
