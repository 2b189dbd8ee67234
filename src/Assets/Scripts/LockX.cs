using UnityEngine;

public class LockX : MonoBehaviour
{
    private float dist;
    private GameObject obj;

	// Use this for initialization
	void Start ()
	{
        obj = (GameObject)Instantiate(Resources.Load("car"));
	    // Keeps the starting x offset to the spawned car and follows it along x only.
	    dist = obj.transform.position.x - transform.position.x;
	}
	
	// Update is called once per frame
	void Update () {
        transform.position = new Vector3(obj.transform.position.x - dist, transform.position.y, transform.position.z);
	}
}
