/// <summary>
/// Raised when a window closes; vars[0] says what was shown (the quest id or the book's uniqueId).
/// </summary>
public delegate void OnCloseUI(object[] vars);
