/// <summary>
/// Identifiers for UI, movement, lever, teleport, death and level-completion sound effects.
/// </summary>
public enum Sound
{
    ButtonClick,
    ButtonHighlight,
    
    Step,
    Jump,
    Land,
    JumpPad,
    LadderStep,
    
    Lever,
    
    Teleport,
    
    Death,
    
    LevelComplete,
}
