/*
 * Maps each portal channel to a fixed opaque color, used for portal sprites, particles and
 * teleport trails.
 */
using UnityEngine;

public static class PortalChannelUtility
{
    public static Color GetColor(PortalChannel channel)
    {
        switch (channel)
        {
            case PortalChannel.Red: return new Color(1f, 0.2f, 0.2f);
            case PortalChannel.Blue: return new Color(0.2f, 0.45f, 1f);
            case PortalChannel.Yellow: return new Color(1f, 0.85f, 0.15f);
            case PortalChannel.Green: return new Color(0.2f, 0.85f, 0.35f);
            case PortalChannel.Orange: return new Color(1f, 0.5f, 0.1f);
            case PortalChannel.Cyan: return new Color(0.1f, 0.9f, 0.9f);
            case PortalChannel.Purple: return new Color(0.55f, 0.2f, 1f);
            case PortalChannel.Pink: return new Color(1f, 0.3f, 0.7f);
            case PortalChannel.Lime: return new Color(0.65f, 1f, 0.15f);
            case PortalChannel.Gray: return new Color(0.4f, 0.4f, 0.4f);
            // Any other channel, such as Unactive, gets fully transparent black, so a sprite
            // tinted with it has alpha 0.
            default: return new Color(0, 0, 0, 0);
        }
    }
}
