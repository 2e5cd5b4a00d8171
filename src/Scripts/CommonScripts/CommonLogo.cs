/*
 * Hands the next scene and skip permission to Movie's static fields, then loads the Movie scene on
 * start.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

//一定のタイミングでムービーを再生させる制御スクリプト

public class CommonLogo : MonoBehaviour {
	public string movie ;
	public string nextscene;
	public bool canskip = true;

	private void Start () {
		Movie.nextscene = nextscene ;
		Movie.canskip = canskip ;
		SceneManager.LoadScene ("Movie") ;
	}

	private void Update () {
	}
}
