using UnityEngine;

/// <summary>
/// A rotor. HelicopterController sets RotarSpeed from the engine force, the tail rotor at a tenth.
/// </summary>
public class HeliRotorController : MonoBehaviour
{
    public float RotarSpeed;

    public GameObject MainBlades;
    public GameObject BlurBlades;
    public GameObject HitEffect;

    // Turns RotarSpeed degrees a second about its own up axis.
    void Update()
    {
        transform.localRotation = transform.localRotation * Quaternion.Euler(0, RotarSpeed * Time.deltaTime, 0);
    }

    /// <summary>
    /// Solid blades, on the ground or with the engine killed.
    /// </summary>
    public void MainBladesShow()
    {
        MainBlades.SetActive(true);
        BlurBlades.SetActive(false);
    }

    /// <summary>
    /// Blurred blades, in the air.
    /// </summary>
    public void BlurBladesShow()
    {
        MainBlades.SetActive(false);
        BlurBlades.SetActive(true);
    }

    public void Hit()
    {
        HitEffect.SetActive(true);
    }

    public void HitOff()
    {
        HitEffect.SetActive(false);
    }
}
