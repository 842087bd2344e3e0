/// <summary>
/// Callback that takes one caller-supplied state object and returns nothing.
/// </summary>
internal delegate void StateChangedCallback(object state);
