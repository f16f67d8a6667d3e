using UnityEngine;

/// <summary>
/// Object helpers used all over the game. An object is fully placed (parent, layer, local
/// position, rotation, scale) before its component is added, because Awake runs inside
/// AddComponent and already reads the transform.
/// </summary>
public static class Utils
{
	public static T Create<T>(Transform parent, string name) where T : Component
	{
		return Create<T>(parent, Vector3.zero, name);
	}

	/// <summary>
	/// A Vector2 position converts to a Vector3 with z 0.
	/// </summary>
	public static T Create<T>(Transform parent, Vector3 localPos, string name) where T : Component
	{
		GameObject obj = CreateGameObject(parent, localPos, name);
		return obj.AddComponent<T>();
	}

	public static GameObject CreateGameObject(Transform parent, string name)
	{
		return CreateGameObject(parent, Vector3.zero, name);
	}

	/// <summary>
	/// The object takes its parent's layer, as Label.Create does, so the camera that shows the
	/// parent also shows the child. A null parent leaves the object at the scene root.
	/// </summary>
	public static GameObject CreateGameObject(Transform parent, Vector3 localPos, string name)
	{
		GameObject obj = new GameObject(name);

		obj.transform.parent = parent;
		if (parent != null)
		{
			obj.layer = parent.gameObject.layer;
		}

		obj.transform.localPosition = localPos;
		obj.transform.localRotation = Quaternion.identity;
		obj.transform.localScale = Vector3.one;

		return obj;
	}

	/// <summary>
	/// Angle of the vector in degrees, clockwise from +y: (0,1) gives 0, (1,0) gives 90, (0,-1)
	/// gives 180 and (-1,0) gives -90. A transform turned by eulerAngles.z = -GetAngle(v) points
	/// its +y axis along v, which is how the sling and the arrow are aimed.
	/// </summary>
	public static float GetAngle(Vector2 v)
	{
		return Mathf.Atan2(v.x, v.y) * Mathf.Rad2Deg;
	}
}
