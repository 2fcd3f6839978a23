using UnityEngine;

/// <summary>
/// The new-best celebration: plays its particles when shown; Disable ends it.
/// </summary>
public class CelebrationParticleSystem : MonoBehaviour
{
    public ParticleSystem particle;

    void OnEnable()
    {
        particle.Play();
    }

    public void Disable()
    {
        gameObject.SetActive(false);
    }
}
