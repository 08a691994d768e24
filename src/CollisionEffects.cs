/*
 * Plays one collision sound, chosen by impulse strength and both physics materials, and can shake
 * the camera when two objects that both carry this component hit hard enough.
 */
using System.Linq;
using UnityEngine;

public class CollisionEffects : MonoBehaviour
{
	[SerializeField] private bool _skipShake = false;
	private bool _onCooldown;
	private float _clearCooldownAt;
	private PhysicsMaterial2D _mat;

	private void Awake() => _mat = GetComponent<Collider2D>().sharedMaterial;

	private void Update()
	{
		if (_onCooldown && Time.time > _clearCooldownAt)
			_onCooldown = false;
	}

	private void OnCollisionEnter2D(Collision2D collision)
	{
		var other = collision.collider;
		var comp = other.GetComponent<CollisionEffects>();
		// This also returns when the other collider has no CollisionEffects. Once one side handles
		// a hit, both sides are on cooldown, so the partner's own callback for the same hit stops
		// here.
		if (comp?._onCooldown ?? true)
			return;

		var force = collision.contacts
			.Select(d => d.normalImpulse)
			.OrderByDescending(d => d)
			.First();
		if (force < C.SoundCollisionLightThreshold)
			return;

		comp.StartCooldown();
		StartCooldown();

		Sounds.GetCollision(
				force >= C.SoundCollisionHeavyThreshold,
				_mat,
				other.sharedMaterial)
			.Play();
		if (!_skipShake && !comp._skipShake)
			CameraShake.Shake(force);
	}

	private void StartCooldown()
	{
		_onCooldown = true;
		_clearCooldownAt = Time.time + C.SoundCollisionCooldown;
	}
}
