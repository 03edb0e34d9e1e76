// Stand-in for the Unity engine: Animator and its controller, clips and state info as plain state.
// Nothing animates. Play makes the named state current; on a placeholder object (whose controller
// the checkout doesn't hold) an unknown state plays a blank clip of length 0.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

    public class AnimatorControllerParameter
    {
        public string name { get; set; } = "";
        public AnimatorControllerParameterType type { get; set; }
    }

    public sealed class AnimationClip : Object
    {
        public float length { get; set; }
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
        internal AnimatorControllerParameter[] parameters = new AnimatorControllerParameter[0];
    }

    public struct AnimatorStateInfo
    {
        internal string stateName;
        internal string layerName;
        public float length { get; internal set; }
        public float normalizedTime { get; internal set; }
        public bool IsName(string name) { return name == stateName || name == layerName + "." + stateName; }
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; internal set; }
        public float weight { get; internal set; }
    }

    public sealed class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();
        private string _state = "";
        private AnimationClip _clip;
        private float _startTime;

        public float speed { get; set; } = 1f;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public AnimatorControllerParameter[] parameters
        {
            get { return runtimeAnimatorController == null ? new AnimatorControllerParameter[0] : (AnimatorControllerParameter[])runtimeAnimatorController.parameters.Clone(); }
        }

        public string GetLayerName(int layerIndex) { return layerIndex == 0 ? "Base Layer" : "Layer " + layerIndex; }

        public void SetBool(string name, bool value) { _bools[name] = value; }
        /// <summary>
        /// An unknown name gives false with no warning, while Unity also logs that the parameter
        /// does not exist.
        /// </summary>
        public bool GetBool(string name) { return _bools.TryGetValue(name, out bool v) && v; }
        /// <summary>
        /// The trigger is kept as a bool that stays true until something sets it false; in Unity, a
        /// transition that uses a trigger resets it.
        /// </summary>
        public void SetTrigger(string name) { _bools[name] = true; }

        public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }

        /// <summary>Makes the state current; a name may carry its layer ("Base Layer.Idle").</summary>
        public void Play(string stateName, int layer, float normalizedTime)
        {
            stateName = stateName.Substring(stateName.LastIndexOf('.') + 1);
            AnimationClip clip = null;
            if (runtimeAnimatorController != null)
                foreach (AnimationClip c in runtimeAnimatorController.animationClips)
                    if (c != null && c.name == stateName) { clip = c; break; }
            if (clip == null && gameObject.placeholder) clip = new AnimationClip { name = stateName };
            if (clip == null)
            {
                Debug.LogWarning("Animator.GotoState: State could not be found");
                return;
            }
            _state = stateName;
            _clip = clip;
            _startTime = Time.time - (normalizedTime > 0f ? normalizedTime * clip.length : 0f);
        }

        /// <summary>
        /// The layer index only picks the layer name, so every layer reports the one current state.
        /// Unity keeps a state per layer.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            float length = _clip == null ? 0f : _clip.length;
            float elapsed = (Time.time - _startTime) * speed;
            return new AnimatorStateInfo
            {
                stateName = _state,
                layerName = GetLayerName(layerIndex),
                length = length,
                normalizedTime = length > 0f ? elapsed / length : 1f,
            };
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            return _clip == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo { clip = _clip, weight = 1f } };
        }
    }
}
