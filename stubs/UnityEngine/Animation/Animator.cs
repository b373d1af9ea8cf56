// Part of the Unity engine stand-in: Animator: nothing is played, but parameters, the requested state and speed are kept.
// Its controller (an asset the host makes) holds the clips that a bool parameter's change plays; a clip ends the
// frame after (its length is nothing drawn) and its events call their methods on the animator's object's scripts.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class Animator : Behaviour
    {
        private readonly Dictionary<int, float> _floats = new Dictionary<int, float>();
        private readonly Dictionary<int, int> _ints = new Dictionary<int, int>();
        private readonly Dictionary<int, bool> _bools = new Dictionary<int, bool>();
        private readonly Dictionary<int, float> _layerWeights = new Dictionary<int, float>();
        private int _stateHash;

        public float speed { get; set; } = 1f;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public AnimatorCullingMode cullingMode { get; set; }

        public bool applyRootMotion { get; set; }

        /// <summary>No root motion is played: the animator never moves its object.</summary>
        public Vector3 deltaPosition
        {
            get { return Vector3.zero; }
        }

        public Quaternion deltaRotation
        {
            get { return Quaternion.identity; }
        }

        /// <summary>Layer 0 weighs 1 unless set, the others 0, as in Unity.</summary>
        public float GetLayerWeight(int layerIndex)
        {
            return _layerWeights.TryGetValue(layerIndex, out float weight) ? weight : (layerIndex == 0 ? 1f : 0f);
        }

        public void SetLayerWeight(int layerIndex, float weight)
        {
            _layerWeights[layerIndex] = weight;
        }

        /// <summary>Back to the start: parameters and the played state are cleared.</summary>
        public void Rebind()
        {
            _floats.Clear();
            _ints.Clear();
            _bools.Clear();
            _stateHash = 0;
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            return new AnimatorClipInfo[0];
        }

        public static int StringToHash(string name)
        {
            unchecked
            {
                int hash = (int)2166136261;
                foreach (char c in name ?? string.Empty)
                {
                    hash = (hash ^ c) * 16777619;
                }
                return hash;
            }
        }

        public void SetFloat(string name, float value) => _floats[StringToHash(name)] = value;
        public void SetFloat(int id, float value) => _floats[id] = value;
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => _floats.TryGetValue(id, out float v) ? v : 0f;
        public int GetInteger(string name) => GetInteger(StringToHash(name));
        public int GetInteger(int id) => _ints.TryGetValue(id, out int v) ? v : 0;

        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);

        public void SetBool(int id, bool value)
        {
            bool changed = GetBool(id) != value;
            _bools[id] = value;
            AnimationClip clip = changed && runtimeAnimatorController != null ? runtimeAnimatorController.ClipOn(id, value) : null;
            if (clip != null && gameObject.activeInHierarchy)
            {
                PlayerLoop.Post(() =>
                {
                    if (!IsAlive(this) || !isActiveAndEnabled)
                    {
                        return;
                    }
                    foreach (AnimationEvent animationEvent in clip.events)
                    {
                        gameObject.SendMessage(animationEvent.functionName, null, SendMessageOptions.DontRequireReceiver);
                    }
                });
            }
        }

        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => _bools.TryGetValue(id, out bool v) && v;

        /// <summary>A trigger is a bool that stays set until reset (no state machine consumes it).</summary>
        public void SetTrigger(string name) => _bools[StringToHash(name)] = true;
        public void SetTrigger(int id) => _bools[id] = true;
        public void Play(string stateName) => _stateHash = StringToHash(stateName);
        public void Play(string stateName, int layer) => _stateHash = StringToHash(stateName);
        public void Play(string stateName, int layer, float normalizedTime) => _stateHash = StringToHash(stateName);
        public void Play(int stateNameHash) => _stateHash = stateNameHash;
        public void Play(int stateNameHash, int layer) => _stateHash = stateNameHash;
        public void Play(int stateNameHash, int layer, float normalizedTime) => _stateHash = stateNameHash;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(_stateHash);
        }
    }

    /// <summary>An animator's controller: its clips and, standing in for its state machine as the host builds it,
    /// the clip a bool parameter's turning to a value plays.</summary>
    public class RuntimeAnimatorController : Object
    {
        private readonly Dictionary<(int, bool), AnimationClip> _onBool = new Dictionary<(int, bool), AnimationClip>();

        public AnimationClip[] animationClips
        {
            get { return _onBool.Values.ToArray(); }
        }

        /// <summary>For the host: when the bool parameter turns to the value, the clip plays.</summary>
        public void AddTransition(string parameter, bool value, AnimationClip clip)
        {
            _onBool[(Animator.StringToHash(parameter), value)] = clip;
        }

        internal AnimationClip ClipOn(int parameter, bool value)
        {
            return _onBool.TryGetValue((parameter, value), out AnimationClip clip) ? clip : null;
        }
    }

    public struct AnimatorStateInfo
    {
        private readonly int _hash;

        internal AnimatorStateInfo(int hash)
        {
            _hash = hash;
        }

        public float normalizedTime => 0f;

        public float speed => 1f;

        public float length => 0f;
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; internal set; }

        public float weight { get; internal set; }
    }

    public class AnimatorControllerParameter
    {
        public string name { get; set; }

        public AnimatorControllerParameterType type { get; set; }
    }

    public enum AnimatorControllerParameterType
    {
        Float = 1,
        Int = 3,
        Bool = 4,
        Trigger = 9
    }
}
