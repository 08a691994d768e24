using UnityEngine;

public class CameraShake : MonoBehaviour
{
	private static CameraShake _i;

	private Vector3 _originalPos;
	private float _shakeUntil, _force;

	/// <summary>
	/// A weaker hit never cuts short a stronger shake already running, and hits below the minimum
	/// force are ignored.
	/// </summary>
	public static void Shake(float force)
	{
		if (force < C.CameraShakeForceMin || force < _i._force)
			return;

		// Force is capped at the maximum, but the timer restarts on every accepted hit.
		_i._force = Mathf.Min(C.CameraShakeForceMax, force);
		_i._shakeUntil = Time.time + C.CameraShakeDuration;
	}

	private void Awake()
	{
		_i = this;
		_originalPos = transform.position;
	}

	private void Update()
	{
		// Once the shake ends the camera goes back to where it stood, and resetting the force lets
		// the next small hit start a shake again.
		if (Time.time > _shakeUntil)
		{
			if (_force > 0)
				transform.position = _originalPos;
			_force = 0;
			return;
		}
		var pos = Random.insideUnitSphere * _force * C.CameraShakeForceMult;
		// Z stays fixed so the camera only jitters in the plane and keeps its depth.
		transform.position = _originalPos + new Vector3(pos.x, pos.y, 0);
	}
}
