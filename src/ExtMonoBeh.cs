/*
 * Extends MonoBehaviour with a Visible property over the object's active flag, cloning helpers and
 * lookup of child components by name.
 */
using UnityEngine;
using System.Linq;


/// <summary>
/// полезные расширения для монобех,которых нет в юнити
/// </summary>

public class ExtMonoBeh : MonoBehaviour {
	public ExtMonoBeh ()
	{
	}
	public virtual bool	Visible {
		get { return gameObject.activeSelf; }
		set { gameObject.SetActive (value); }
	}

	public GameObject Clone() {

		// Activates the object for Helper.Clone, then restores its earlier state.
		var visible = Visible;
		if (!Visible) {
			Visible = true;
		}
		var result = Helper.Clone (gameObject);
		Visible = visible;
		return  result;
	}

	public T  Clone<T>() where T : Component {
		if (GetComponent<T> () != null) {
			var clone = Clone ();
			return clone.GetComponent<T>();
		}
		return null;
	}

	public T GetChild<T>(string name) where T : Component {

		var coms = gameObject.GetComponentsInChildren<T> ();
		// Returns the first match or null; by default GetComponentsInChildren skips inactive
		// children.
		return (from com in coms where com.name == name select com).FirstOrDefault();
	}
}
