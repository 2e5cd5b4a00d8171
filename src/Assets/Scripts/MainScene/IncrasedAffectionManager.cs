/*
 * Fills three UI labels once at Start with an affection change: ChoiceIncreased reads the shared
 * beforeAffection and nowAffection, ReplenishIncreased reads addStoryPoint's current and added
 * points, and either way the gain replaces [num] in a localized system text.
 */
using UnityEngine;
using UnityEngine.UI;
using static NBPTMainSystem;

public class IncrasedAffectionManager : MonoBehaviour {

	public enum Type {
		ChoiceIncreased,
		ReplenishIncreased
	}

	[SerializeField] public Text beforeText;
	[SerializeField] public Text nowText;
	[SerializeField] public Text yourChoice;

	public Type type = Type.ChoiceIncreased;

	void Awake() {
	
	}

	// Use this for initialization
	void Start () {
		if (type == Type.ChoiceIncreased) {
			this.yourChoice.text = SystemTextManager.GetSystemTextAutoLanguageSelect (SystemTextManager.systemTextJson.etc.yourChoiceIncreased);
			// The gain is the difference, e.g. before 30 and now 35 puts 5 into the text.
			this.yourChoice.text = SystemTextManager.TextReplace (this.yourChoice.text, "[num]", (nowAffection - beforeAffection).ToString ());
			this.beforeText.text = beforeAffection.ToString ();
			this.nowText.text = nowAffection.ToString ();
		} else if (this.type == Type.ReplenishIncreased) {
			this.yourChoice.text = SystemTextManager.GetSystemTextAutoLanguageSelect (SystemTextManager.systemTextJson.etc.theAffectionIncreased);
			this.yourChoice.text = SystemTextManager.TextReplace (this.yourChoice.text, "[num]", addStoryPoint.addStoryPoint.ToString());
			// Before is derived, not stored: currentStoryPoint 120 with addStoryPoint 20 shows
			// 100.
			this.beforeText.text = (addStoryPoint.currentStoryPoint - addStoryPoint.addStoryPoint).ToString();
			this.nowText.text = addStoryPoint.currentStoryPoint.ToString ();
		}

	}

	// Update is called once per frame
	void Update () {
	}

	public void DestroyObject(GameObject obj) {
		Destroy (obj);
	}
}
