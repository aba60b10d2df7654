/*
 * Tiles copies of LayerObject ahead of the main camera and destroys them once they are far behind.
 * It also shifts the whole layer by a fraction of the camera's x for parallax.
 */
using System;
using UnityEngine;

public class SceneBuilder : MonoBehaviour
{
    public GameObject LayerObject;
    public float Width, MaxGap, Follow;

    private float lastX;

    private void Start()
    {
        lastX = transform.GetChild(0).position.x;
    }

    private void FixedUpdate()
    {
        Vector3 cam = Camera.main.transform.position;

        if (lastX - cam.x < 10)
        {
            GameObject g = Instantiate(LayerObject);
            g.transform.SetParent(transform);
            // With Width 20 and MaxGap 5, the next piece lands 20 to 25 past the last one.
            lastX += Width + UnityEngine.Random.Range(0, MaxGap);
            g.transform.position += Vector3.right * lastX + transform.position;
        }

        for (int i = 0; i < transform.childCount; i++)
        {
            if (transform.GetChild(i).position.x + Width + 25 < cam.x)
            {
                Destroy(transform.GetChild(i).gameObject);
            }
        }
    }

    private void Update()
    {
        // Follow is a percentage: at 50 the layer eases toward half the camera's x.
        Vector3 toLoc = Vector3.right * Camera.main.transform.position.x * (Follow / 100);
        transform.position = Vector3.Lerp(transform.position, toLoc, 8 * Time.deltaTime);
    }
}
