// Stand-in for the Unity 4 engine: physics, audio and cloth. There is no physics world: casts find
// no hit; a CharacterController moves its transform by the whole motion. Audio and cloth do nothing.
namespace UnityEngine
{
    [System.Flags]
    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~4;

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit();
            return false;
        }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit();
            return false;
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class MeshCollider : Collider { }

    public class CharacterController : Collider
    {
        /// <summary>
        /// Nothing collides: the transform moves by the whole motion. As in Unity, a disabled or
        /// inactive controller does not move.
        /// </summary>
        public CollisionFlags Move(Vector3 motion)
        {
            if (!enabled || !gameObject.activeInHierarchy)
            {
                Debug.LogError("CharacterController.Move called on inactive controller");
                return CollisionFlags.None;
            }
            transform.position = transform.position + motion;
            return CollisionFlags.None;
        }
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
    }

    public class Joint : Component { }
    public class CharacterJoint : Joint { }

    /// <summary>Unity 4 cloth component; simulates nothing.</summary>
    public class InteractiveCloth : Component
    {
        public bool enabled = true;
    }

    public class AudioClip : Object { }

    /// <summary>Plays nothing.</summary>
    public class AudioSource : Behaviour
    {
        public bool playOnAwake = true;
        public bool loop;
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }
}
