/*
 * Writes to this object's Text how many entries of filenames count as watched. Each entry is a
 * comma-separated group that counts once if any of its names maps to 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class MovieRoom_AlreadyReadNumCheck : MonoBehaviour
{
    [SerializeField]
    string[] filenames;

    // Use this for initialization
    void Awake()
    {
        int already = 0;
        int num = 0;

        Text text = GetComponent<Text>();
        foreach(var v in filenames)
        {
            string[] hoge = v.Split(',');
            foreach(var w in hoge)
            {
                ADVManager.AlreadyRead_Movie.TryGetValue(w, out already);
                if (already == 1)
                {
                    num++;
                    break;
                }
            }
        }

        text.text = string.Empty + num;
    }
}
