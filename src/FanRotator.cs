using UnityEngine;

public class FanRotator : MonoBehaviour {
    public enum Axis
    {
        Y_AXIS = 0,
        Z_AXIS,
    }

    public Axis axis = Axis.Z_AXIS;
    public float Speed = 10;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        // The rotation step is per frame, not scaled by time, so the spin rate follows the frame
        // rate. A negative step turns the fan clockwise around the chosen axis.
        if (axis == Axis.Y_AXIS)
            transform.Rotate(new Vector3(0, -Speed, 0.0f));
        else
            transform.Rotate(new Vector3(0, 0, -Speed));
	}
}
