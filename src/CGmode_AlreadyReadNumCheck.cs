/*
 * Writes into this object's Text how many filenames entries have at least one ';'-separated name
 * marked 1 in ADVManager.AlreadyRead_CG.
 */
using UnityEngine;
using UnityEngine.UI;

public class CGmode_AlreadyReadNumCheck : MonoBehaviour
{
	[SerializeField]
	string[] filenames;

	void Awake ()
	{
		int isread = 0;
		int count = 0;

		Text text = this.GetComponent<Text>();
		foreach (string filename in filenames)
		{
			string[] strArray = filename.Split(';');
			foreach (string _filename in strArray)
			{
				ADVManager.AlreadyRead_CG.TryGetValue(_filename, out isread);	
				if (isread == 1)
				{
					count++;
					break;
				}
			}
		}
		text.text = "" + count;
	}
}
