/*
 * Fades the power indicator via its animator; FadedOut then destroys it.
 */
using UnityEngine;

public class PowerIndicator : MonoBehaviour
{
    public void FadeOut()
    {
        GetComponent<Animator>().SetTrigger("FadeOut");
    }

    public void FadedOut()
    {
        Destroy(gameObject);
    }
}
