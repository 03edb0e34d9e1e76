using UnityEngine;

/// <summary>
/// Injection holder that sits beside a step or part on its prefab (RequireComponent); the owner
/// keeps it in its StepInjections field, where the Lua script reaches it through self.
/// </summary>
public class StepInjections : MonoBehaviour
{
}
