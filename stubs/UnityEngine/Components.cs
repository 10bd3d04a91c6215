// Stand-in for the Unity engine's built-in components: renderer, camera, audio, colliders,
// character controller, rigidbody, particle emitter, GUI text. No rendering, sound or physics
// simulation: each keeps the state the game's scripts set and read; visibility does the real math.
using System.Collections.Generic;

namespace UnityEngine {
	public class Renderer : Component {
		public bool enabled = true;
		/// <summary>The size of the drawn area at scale one, centred on the transform.</summary>
		public Vector3 localSize = Vector3.one;
		/// <summary>
		/// Unlike Unity, which takes these bounds from the mesh and widens them to hold it when the
		/// object is rotated, this stub builds them from localSize times lossyScale around the
		/// position and ignores rotation.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position, Vector3.Scale(localSize, transform.lossyScale)); } }
	}
	public class MeshRenderer : Renderer {}

	public class Camera : Behaviour {
		public bool orthographic = true;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public float aspect = 1.5f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		/// <summary>The first active, enabled camera tagged MainCamera.</summary>
		public static Camera main {
			get {
				foreach (GameObject go in Engine.sceneObjects()) {
					Camera c = go.GetComponent<Camera>();
					if (c != null && go.active && c.enabled && go.CompareTag("MainCamera")) return c;
				}
				return null;
			}
		}
		public static Camera mainCamera { get { return main; } }
	}

	public class AudioClip : Object {
		public float length;
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public bool mute;
		public bool loop;
		public float volume = 1f;
		float playedAt = -1f;
		public bool isPlaying {
			get { return playedAt >= 0f && (loop || clip == null || Time.time - playedAt < clip.length); }
		}
		public void Play() { playedAt = Time.time; }
		public void Stop() { playedAt = -1f; }
	}

	public static class AudioListener {
		public static float volume = 1f;
	}

	public class Collider : Component {
		public bool enabled = true;
		public bool isTrigger;
	}
	public class BoxCollider : Collider {
		public Vector3 size = Vector3.one;
		public Vector3 center;
	}

	/// <summary>Move goes where it is told; isGrounded and collisions come from the host.</summary>
	public class CharacterController : Collider {
		public float height = 2f;
		public float radius = 0.5f;
		public Vector3 center;
		public bool detectCollisions = true;
		public bool isGrounded;
		public Vector3 velocity;
		/// <summary>
		/// This stub moves the transform by the whole motion without colliding with anything and
		/// returns nothing, whereas Unity's Move stops at colliders, sets isGrounded and returns
		/// CollisionFlags; velocity here is motion divided by Time.deltaTime, or zero on a zero
		/// step.
		/// </summary>
		public void Move(Vector3 motion) {
			transform.position += motion;
			velocity = Time.deltaTime > 0 ? motion / Time.deltaTime : Vector3.zero;
		}
	}

	public class ControllerColliderHit {
		public CharacterController controller;
		public Collider collider;
		public Vector3 moveDirection;
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
	}

	public class Collision {
		public Collider collider;
		public GameObject gameObject { get { return collider.gameObject; } }
	}

	public class Rigidbody : Component {
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public bool isKinematic;
		public bool detectCollisions = true;
	}

	public class ParticleEmitter : Component {
		public bool emit = true;
	}

	public class GUIText : Behaviour {
		public string text = "";
	}

	/// <summary>Editor drawing; nothing is drawn here.</summary>
	public static class Gizmos {
		public static Color color;
		public static void DrawWireCube(Vector3 center, Vector3 size) {}
		public static void DrawCube(Vector3 center, Vector3 size) {}
	}

	public static class GeometryUtility {
		/// <summary>Left, right, bottom, top, near, far; normals point into the view.</summary>
		public static Plane[] CalculateFrustumPlanes(Camera camera) {
			Transform t = camera.transform;
			Vector3 pos = t.position, fwd = t.rotation * Vector3.forward, up = t.rotation * Vector3.up, right = t.rotation * Vector3.right;
			Plane[] planes = new Plane[6];
			if (camera.orthographic) {
				float h = camera.orthographicSize, w = h * camera.aspect;
				planes[0] = new Plane(right, pos - right * w);
				planes[1] = new Plane(-right, pos + right * w);
				planes[2] = new Plane(up, pos - up * h);
				planes[3] = new Plane(-up, pos + up * h);
			} else {
				float tanV = Mathf.Sin(camera.fieldOfView * 0.5f * Mathf.Deg2Rad) / Mathf.Cos(camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
				float tanH = tanV * camera.aspect;
				planes[0] = new Plane(Vector3.Cross(up, fwd + right * tanH), pos);
				planes[1] = new Plane(Vector3.Cross(fwd - right * tanH, up), pos);
				planes[2] = new Plane(Vector3.Cross(fwd + up * tanV, right), pos);
				planes[3] = new Plane(Vector3.Cross(right, fwd - up * tanV), pos);
			}
			planes[4] = new Plane(fwd, pos + fwd * camera.nearClipPlane);
			planes[5] = new Plane(-fwd, pos + fwd * camera.farClipPlane);
			return planes;
		}
		public static bool TestPlanesAABB(Plane[] planes, Bounds bounds) {
			foreach (Plane p in planes) {
				Vector3 v = bounds.center;
				v.x += p.normal.x >= 0 ? bounds.extents.x : -bounds.extents.x;
				v.y += p.normal.y >= 0 ? bounds.extents.y : -bounds.extents.y;
				v.z += p.normal.z >= 0 ? bounds.extents.z : -bounds.extents.z;
				if (p.GetDistanceToPoint(v) < 0) return false;
			}
			return true;
		}
	}
}
