/// <summary>
/// Callbacks of no to three arguments, used by the managers, the broadcast listeners and the UI.
/// </summary>
public delegate void Callback();
public delegate void Callback<T>(T arg1);
public delegate void Callback<T, U>(T arg1, U arg2);
public delegate void Callback<T, U, V>(T arg1, U arg2, V arg3);
