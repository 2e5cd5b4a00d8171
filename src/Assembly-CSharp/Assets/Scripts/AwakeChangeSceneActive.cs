/*
 * On Start, makes the loaded scene whose name is held in name the active scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class AwakeChangeSceneActive : MonoBehaviour {
    public string name;
    // Use this for initialization
    void Start () {
        SceneManager.SetActiveScene(SceneManager.GetSceneByName(name));
    }
}
