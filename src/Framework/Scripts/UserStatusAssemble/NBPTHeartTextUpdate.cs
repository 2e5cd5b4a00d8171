/*
 * Keeps a UI Text showing the shared user status point value between editable prefix and suffix
 * strings, refreshing it on enable and every frame while the shared event-system object is active.
 */
using UnityEngine;
using UnityEngine.UI;

public class NBPTHeartTextUpdate : MonoBehaviour
{
	private Text heartCountText;

	public string beforeText = string.Empty;

	public string afterText = string.Empty;

	private void Awake()
	{
		if (heartCountText == null && GetComponent<Text>() != null)
		{
			heartCountText = GetComponent<Text>();
		}
	}

	private void OnEnable()
	{
		if (heartCountText != null)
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
			heartCountText.text = beforeText + NBPTMainSystem.userStatus.point.Value.ToString() + afterText;
		}
	}
}
