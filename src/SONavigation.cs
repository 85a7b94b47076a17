using UnityEngine;

/// <summary>
/// The world's navigation data, set on MapNavigation.
/// </summary>
public class SONavigation : ScriptableObject
{
}
