using UnityEngine;

public class Sphere : MonoBehaviour 
{
	Vector3 newCol = new Vector3(1.0f, 0f, 0f);

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	void OnTriggerEnter()
	{
		print ("NEAR");
		// AllBuffered also replays the colour change to clients that connect later.
		GetComponent<NetworkView>().RPC("SetColor", RPCMode.AllBuffered, newCol);
	}

	[RPC]
	void SetColor(Vector3 color)
	{
		// Alpha is always 1; only x, y and z are used, as RGB.
		GetComponent<Renderer> ().material.color = new Color (color.x, color.y, color.z, 1.0f);
	}
}
