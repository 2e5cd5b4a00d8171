/*
 * Keeps a UI Text showing the shared user status coin value between editable prefix and suffix
 * strings, refreshing it on enable and every frame while the shared event-system object is active.
 */
using UnityEngine;
using UnityEngine.UI;

public class NBPTGemTextUpdate : MonoBehaviour
{
	private Text gemCountText;

	public string beforeText = string.Empty;

	public string afterText = string.Empty;

	private void Awake()
	{
		if (gemCountText == null && GetComponent<Text>() != null)
		{
			gemCountText = GetComponent<Text>();
		}
	}

	private void OnEnable()
	{
		if (gemCountText != null)
		{
			SetText();
		}
	}

	private void Update()
	{
		// While the event-system object is inactive the text keeps its last value.
		if (NBPTMainSystem.eventSystemObj.activeSelf)
		{
			SetText();
		}
	}

	private void SetText()
	{
		if (NBPTMainSystem.userStatus != null)
		{
			gemCountText.text = beforeText + NBPTMainSystem.userStatus.coin.Value.ToString() + afterText;
		}
	}
}
