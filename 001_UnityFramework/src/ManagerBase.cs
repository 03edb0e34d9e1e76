/*
 * Empty MonoBehaviour base; CoroutineManager derives from it.
 */
using UnityEngine;

namespace UnityFramework
{
	public abstract class ManagerBase : MonoBehaviour
	{
	}
}
