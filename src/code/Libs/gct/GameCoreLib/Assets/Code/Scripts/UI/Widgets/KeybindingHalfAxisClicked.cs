/// <summary>
/// Handler signature taking a KeybindingAxisWidget and a flag for its inverted half-axis.
/// </summary>
public delegate void KeybindingHalfAxisClicked(KeybindingAxisWidget widget, bool inverted);
