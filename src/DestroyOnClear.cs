/*
 * When the game controller raises onClear and active is set, the object shrinks through its
 * Moveable if it has one, and is destroyed otherwise.
 */
using UnityEngine;

public class DestroyOnClear : MonoBehaviour
{
	public bool active;

	private void Start() => GameController.onClear += Settled;
	private void OnDestroy() => GameController.onClear -= Settled;

	private void Settled()
	{
		if (!active)
			return;

		var mov = GetComponent<Moveable>();
		if (mov != null)
			mov.Shrink();
		else
			Destroy(gameObject);
	}
}
