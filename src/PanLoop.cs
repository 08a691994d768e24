/*
 * Scrolls an object sideways forever. Start clones it one period to the left, removing the clone's
 * PanLoop so it never clones again, and Update moves both, wrapping x by the period so the pair
 * tiles.
 */
using UnityEngine;

public class PanLoop : MonoBehaviour
{
    [SerializeField]
    private float _xPerSec;
    [SerializeField]
    private float _xPeriod;

    private GameObject _other;

    private void Start()
    {
        _other = Instantiate(gameObject, transform.parent);
        _other.transform.localPosition = new Vector3(-_xPeriod, 0, 0);
        _other.transform.localRotation = Quaternion.identity;
        Destroy(_other.GetComponent<PanLoop>());
    }

    private void Update()
    {
        float newX = (transform.localPosition.x + _xPerSec * Time.deltaTime) % _xPeriod;
        transform.localPosition = new Vector3(newX, 0, 0);
        _other.transform.localPosition = new Vector3(-_xPeriod + newX, 0, 0);
    }
}
