/// <summary>
/// Define callback.
/// </summary>
public delegate void Callback();

/// <summary>
/// Define callback with 1 parameters.
/// </summary>
public delegate void Callback<T>(T arg1);

/// <summary>
/// D Efine callback with 2 parameters.
/// </summary>
public delegate void Callback<T, U>(T arg1, U arg2);

/// <summary>
/// Define callback with 3 parameters.
/// </summary>
public delegate void Callback<T, U, V>(T arg1, U arg2, V arg3);

/// <summary>
/// Define callback with 4 parameters.
/// </summary>
public delegate void Callback<T, U, V, K>(T arg1, U arg2, V arg3, K arg4); 
