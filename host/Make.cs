/*
 * Creates GameObjects with an optional parent and a list of components, plus helpers that
 * configure one component and return it. Obj, Off and At return the same GameObject they receive
 * or create, so calls nest, as in Off(At(Obj(...), x, y, z)). Every typed helper builds on Obj and
 * then fetches its component with GetComponent.
 */
using System;
using UnityEngine;

// Small builders for scene and prefab objects, the way the editor would have laid them out.
static class Make
{
	public static GameObject Obj(string name, Transform parent, params Type[] types)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
		{
			// Setting transform.parent keeps the world position, so localPosition is reset next to
			// put the child on its parent's origin; a root object with no parent stays where new
			// GameObject put it.
			go.transform.parent = parent;
			go.transform.localPosition = Vector3.zero;
		}
		// Components are added in the order given, so a tk2dTextMesh listed first exists before
		// NumberLabel or OutlineTextmesh is added beside it.
		foreach (Type type in types) go.AddComponent(type);
		return go;
	}

	public static GameObject Off(GameObject go)
	{
		go.SetActive(false);
		return go;
	}

	public static GameObject At(GameObject go, float x, float y, float z)
	{
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	public static tk2dTextMesh Text(Transform parent, string name, string text)
	{
		tk2dTextMesh mesh = Obj(name, parent, typeof(tk2dTextMesh)).GetComponent<tk2dTextMesh>();
		mesh.text = text;
		return mesh;
	}

	public static NumberLabel Number(Transform parent, string name)
	{
		return Obj(name, parent, typeof(tk2dTextMesh), typeof(NumberLabel)).GetComponent<NumberLabel>();
	}

	public static OutlineTextmesh Outline(Transform parent, string name)
	{
		return Obj(name, parent, typeof(tk2dTextMesh), typeof(OutlineTextmesh)).GetComponent<OutlineTextmesh>();
	}

	public static tk2dSprite Sprite(Transform parent, string name, string sprite)
	{
		tk2dSprite s = Obj(name, parent, typeof(tk2dSprite)).GetComponent<tk2dSprite>();
		s.SetSprite(sprite);
		return s;
	}

	public static tk2dUIProgressBar Bar(Transform parent, string name)
	{
		return Obj(name, parent, typeof(tk2dUIProgressBar)).GetComponent<tk2dUIProgressBar>();
	}

	/// <summary>
	/// A click calls SendMessage on target with the given method name; the row prefabs pass a null
	/// target and an empty name for buttons that send nothing.
	/// </summary>
	public static tk2dUIItem Button(Transform parent, string name, GameObject target, string method)
	{
		tk2dUIItem item = Obj(name, parent, typeof(tk2dUIItem)).GetComponent<tk2dUIItem>();
		item.sendMessageTarget = target;
		item.SendMessageOnClickMethodName = method;
		return item;
	}

	public static T Box<T>(GameObject go, Vector3 center, Vector3 size) where T : Component
	{
		// A new BoxCollider is added on every call, and T is then looked up on the same object, so
		// Box<Shooter> returns the Shooter with its aim area already sized.
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.center = center;
		box.size = size;
		return go.GetComponent<T>();
	}
}
