/*
 * Keeps a band of clouds ahead of the object tagged Player. Each physics step it spawns a random
 * Clouds prefab as a child when the farthest child is under 15 units ahead, drifts all children
 * left, and destroys those more than 20 units behind.
 */
using UnityEngine;

public class CloudManager : MonoBehaviour {
    public float Top, Bottom;
    public GameObject[] Clouds;
    private GameObject player;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void FixedUpdate () {
        player = GameObject.FindGameObjectWithTag("Player");
        if (player == null)
            return;
        // Starting at 0 means that with no children the spawn check uses 0; a player at x=3 gives
        // 0-3 < 15, so a cloud spawns.
        float lastCloudPos = 0;

        for (int i = 0; i < transform.childCount; ++i)
        {
            if (transform.GetChild(i).position.x > lastCloudPos)
                lastCloudPos = transform.GetChild(i).position.x;
        }
        if (lastCloudPos - player.transform.position.x < 15)
        {
            GameObject cloud = GameObject.Instantiate<GameObject>(Clouds[Random.Range(0, Clouds.Length)]);
            cloud.transform.SetParent(this.transform);
            cloud.transform.position = new Vector3(player.transform.position.x + Random.Range(20f, 25f), Random.Range(Bottom, Top), 0);
        }

        for (int i = 0; i < transform.childCount; ++i)
        {
            // Children alternate by index between 0.6 and 1 unit per second.
            if (i % 2 == 0)
                transform.GetChild(i).position += Vector3.left * 0.6f * Time.deltaTime;
            else
                transform.GetChild(i).position += Vector3.left * 1 * Time.deltaTime;
            
            if (transform.GetChild(i).position.x < player.transform.position.x - 20)
                Destroy(transform.GetChild(i).gameObject);
        }
	}
}
