/*
 * Fetches the FileManager singleton in Awake, then hands it this inspector sprite list in Start.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpriteManager : MonoBehaviour {

	private FileManager filemanager;

    [SerializeField]
	private List<Sprite> spritesList = new List<Sprite>();

	void Awake () {
		filemanager = FileManager.Instance;
	}

	// Use this for initialization
	void Start () {
		filemanager.AddSpriteDic(spritesList);
	}
}
