using UnityEngine;
using UnityEngine.SceneManagement;

public class ReturnButtonScript : MonoBehaviour
{
	static public string retScene = "";
	string tmpRetScene = "";

	// Start is called before the first frame update
	void Start()
	{
		// The button hides when no return scene was recorded before this scene started.
		if (retScene == null || retScene == "")
		{
			gameObject.SetActive(false);
		}

		//1フレームだけ保存する（見れるようにするｗ）
		tmpRetScene = retScene;
		// Clearing after the copy makes the value single-use. A later scene hides its button
		// unless SetReturnScene runs again.
		retScene = "";
	}

	// Update is called once per frame
	void Update()
	{
	}
	/// <summary>
	/// CommonUIから実行
	/// </summary>
	public void ReturnScene(CommonUI commonUI)
	{
		commonUI.nextscene = tmpRetScene;
		retScene = "";
	}

	public void SetReturnScene()
	{
		// Records the current scene as the destination for the next scene's return button.
		retScene = SceneManager.GetActiveScene().name;
		tmpRetScene = retScene;
	}

}
