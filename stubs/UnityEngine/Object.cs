// Stand-in for the Unity engine's objects (not the engine): a GameObject holds a transform and components,
// and a destroyed Object compares == null, as in the engine.
using System.Collections.Generic;

namespace UnityEngine {
	public class Object {
		internal bool destroyed;
		string objectName;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		/// <summary>
		/// Unity clones the object with its components and children, but this stub makes an empty
		/// GameObject and ignores the rotation.
		/// </summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			GameObject copy = new GameObject(original.name + "(Clone)");
			copy.transform.localPosition = position;
			return copy;
		}

		public static void Destroy(Object obj, float t = 0.0f) {
			EngineLoop.destroys.Add(new EngineLoop.Timer(t, obj, obj.DestroyNow));
		}

		internal virtual void DestroyNow() {
			destroyed = true;
		}

		public static bool operator ==(Object a, Object b) {
			bool aNull = a is null || a.destroyed;
			bool bNull = b is null || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) {
			return !(a == b);
		}

		public override bool Equals(object other) {
			return other is Object && this == (Object) other;
		}

		public override int GetHashCode() {
			return base.GetHashCode();
		}
	}

	public class GameObject : Object {
		internal List<Component> components = new List<Component>();
		public Transform transform;
		public bool activeSelf { get; private set; } = true;

		public GameObject(string name) {
			this.name = name;
			transform = new Transform { gameObject = this };
			EngineLoop.objects.Add(this);
		}

		public void SetActive(bool value) {
			activeSelf = value;
		}

		/// <summary>
		/// Awake runs here even on an inactive GameObject, where Unity waits until it is activated,
		/// and OnEnable is never called.
		/// </summary>
		public T AddComponent<T>() where T : Component, new() {
			T component = new T { gameObject = this };
			components.Add(component);
			if(component is MonoBehaviour)
				(component as MonoBehaviour).Call("Awake");
			return component;
		}

		public T GetComponent<T>() where T : Component {
			T[] found = GetComponents<T>();
			return found.Length > 0 ? found[0] : null;
		}

		public T[] GetComponents<T>() where T : Component {
			List<T> found = new List<T>();
			foreach (Component component in components)
				if(component is T)
					found.Add((T) component);
			return found.ToArray();
		}

		internal override void DestroyNow() {
			base.DestroyNow();
			foreach (Component component in components)
				component.DestroyNow();
			for (int i = transform.childCount - 1; i >= 0; i--)
				transform.GetChild(i).gameObject.DestroyNow();
			transform.parent = null;
			EngineLoop.objects.Remove(this);
		}
	}

	public class Component : Object {
		public GameObject gameObject;

		public Transform transform { get { return gameObject.transform; } }

		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

		public T[] GetComponents<T>() where T : Component {
			return gameObject.GetComponents<T>();
		}
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class Transform : Component {
		public Vector3 localPosition;
		public Vector3 localScale = new Vector3(1, 1, 1);
		Transform parentTransform;
		List<Transform> children = new List<Transform>();

		public Transform parent {
			get { return parentTransform; }
			// Unity keeps the world position when the parent changes, but here localPosition stays
			// as it was.
			set {
				if(parentTransform is not null)
					parentTransform.children.Remove(this);
				parentTransform = value;
				if(value is not null)
					value.children.Add(this);
			}
		}

		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index) {
			return children[index];
		}
	}
}
