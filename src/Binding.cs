/// <summary>
/// Names the bindable player actions and two level start modes.
/// </summary>
public enum Binding
{
    MoveUp,
    MoveDown,
    MoveLeft,
    MoveRight,
    Jump,
    Interact,
    Pickup,
    Drop,
    Sneak,
}

public enum LevelStartMode
{
    ConfigureBindings,
    UseSavedBindings
}
