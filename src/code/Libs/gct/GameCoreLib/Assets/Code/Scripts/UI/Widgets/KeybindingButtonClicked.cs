/// <summary>
/// Handler signature that receives the KeybindingButtonWidget that was clicked.
/// </summary>
public delegate void KeybindingButtonClicked(KeybindingButtonWidget widget);
