using UnityEngine;

public static class Constants
{
    /// <summary>
    /// Layer mask (not layer index) of the "Particles" layer, ready to be OR-ed into a raycast mask.
    /// </summary>
    public static readonly int PARTICLES_LAYER = LayerMask.GetMask("Particles");
}
