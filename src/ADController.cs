using UnityEngine;

/// <summary>
/// Callback types for ad results; a failure passes a message string.
/// </summary>
public delegate void ADSuccessDelegate();
public delegate void ADFailDelegate(string failMessage);
