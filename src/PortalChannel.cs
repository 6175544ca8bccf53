/// <summary>
/// Portal channels: an inactive state plus ten colours.
/// </summary>
public enum PortalChannel
{
    Unactive,
    Red,
    Blue,
    Yellow,
    Green,
    Orange,
    Cyan,
    Purple,
    Pink,
    Lime,
    Gray
}
