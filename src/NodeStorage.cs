/*
 * Holds an array of objects and can deactivate all of them.
 */
using UnityEngine;
using UnityEngine.UI;

class NodeStorage : MonoBehaviour {
	public GameObject[] Nodes;
	
	public NodeStorage() 
	{}

	public void HideAll() {
		for (int i = 0, n = Nodes.Length; i < n; i++)
			Nodes [i].SetActive (false);
	}
}
