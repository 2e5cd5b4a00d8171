/*
 * Swaps this object's Image to noImage at its native size unless any ';'-separated name in
 * filename is marked 1 in ADVManager.AlreadyRead_CG at wake.
 */
using UnityEngine;
using UnityEngine.UI;

public class CGmode_AlreadyReadCheck : MonoBehaviour
{
	[SerializeField]
	public Sprite noImage;

	//条件のファイル
	[SerializeField]
	public string filename;

	void Awake ()
	{
		int isread = 0;

		string[] strArray = filename.Split(';');
		foreach (string _filename in strArray)
		{
			ADVManager.AlreadyRead_CG.TryGetValue(_filename, out isread);	
			if (isread == 1)
			{
				break;
			}
		}

		if (isread != 1)
		{
			Image img = this.GetComponent<Image>();
			img.sprite = noImage;
			img.SetNativeSize();
		}
	}
}
