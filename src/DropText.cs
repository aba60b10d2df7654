using UnityEngine;

/// <summary>
/// Runs in edit mode so the mesh sorting layer and order also show in the editor.
/// </summary>
[ExecuteInEditMode]
public class DropText : MonoBehaviour {
    public int OrderInLayer;
    public string SortingLayer = "Default";
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        // Reapplied every frame, so changes made in the inspector take effect at once.
        GetComponent<MeshRenderer>().sortingLayerName = SortingLayer;
        GetComponent<MeshRenderer>().sortingOrder = OrderInLayer;
	}
}
