/*
 * Passes its serialized animator, arm, baton point, glow and rotation offset to the Player found
 * on this object or a parent, during Awake.
 */
using UnityEngine;

public class Character : MonoBehaviour
{
	[SerializeField] private Animator _animator;
	[SerializeField] private Transform _throwingArm;
	[SerializeField] private Transform _batonPoint;
	[SerializeField] private Animator _glow;
	[SerializeField] private float _rotationOffset;

	private void Awake() =>
		GetComponentInParent<Player>()
			.Init(_animator, _throwingArm, _batonPoint, _glow, _rotationOffset);
}
