using UnityEngine;
using UnityEngine.U2D;

public class SpriteAtlasTestScrpit : MonoBehaviour {

	public SpriteAtlas spriteAtlas;

	// Use this for initialization
	void Start () {
		GetComponent<SpriteRenderer>().sprite = spriteAtlas.GetSprite("home_1_body_1");
	}
	
	// Update is called once per frame
	void Update () {
	}
}
