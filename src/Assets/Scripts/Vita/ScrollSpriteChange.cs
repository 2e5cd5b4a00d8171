/*
 * A carousel image that steps through a sprite array by horizontal drag, by button, or
 * automatically every autoChangeFrame idle frames. It can slide and fade between sprites and spawn
 * an effect, and as a banner it loads the scene paired with the current sprite on click. The
 * changed and animated flags allow one step at a time. A drag step stays locked until the drag
 * ends, while button and automatic steps unlock themselves when the change or its animation
 * finishes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.EventSystems;

public class ScrollSpriteChange : MonoBehaviour ,IEndDragHandler, IDragHandler, IPointerClickHandler{
	public bool slideAnimation;
	[SerializeField]
	private int animationframe = 30;
	[SerializeField]
	private UnityEngine.UI.Image targetImage;
	[SerializeField]
	private Sprite[] sprites;
	[SerializeField]
	private int changeDiff = 10;
	[SerializeField]
	private bool setNativeSize;
	[SerializeField]
	private bool autoChange;
	[SerializeField]
	private int autoChangeFrame = 120;
	[SerializeField]
	private GameObject EffectPrefab ; 
	[SerializeField]
	private GameObject TargetEffectView ; 
	[SerializeField]
	private bool showEffect;
	[SerializeField]
	private bool isBanner;

	/// <summary>
	/// Locks further steps; for drags it is released only in OnEndDrag.
	/// </summary>
	private bool changed = false;
	/// <summary>
	/// True while a slide coroutine runs.
	/// </summary>
	private bool animated = false;
	/// <summary>
	/// Marks a step whose lock is released by the animation or by SpriteChange rather than by the
	/// end of a drag.
	/// </summary>
	private bool autoChangeStart = false;
	private int spritesNo = 0;
	private int frame = 0;
	public ChangeSceneAsync changeSceneAsync;
	private string[] changeScenes;

	// Use this for initialization
	void Start () {
		targetImage.sprite = sprites[spritesNo];
		targetImage.SetNativeSize();
	}

	public void OnDrag(PointerEventData data) {
		if ( !changed && !animated ) {
			// Dragging left makes the difference positive and steps forward. Example: with
			// changeDiff 10, a press at x 300 moved to 285 gives 15, which is over 10, so the step
			// is +1.
			if ( data.pressPosition.x - data.position.x > changeDiff ) {
				changed = true;
				if ( slideAnimation ) {
					animated = true;
					StartCoroutine(SpriteChangeAnimation(1));
				} else {
					SpriteChange(1);
				}
			} else if ( data.pressPosition.x - data.position.x < -changeDiff ) {
				changed = true;
				if ( slideAnimation ) {
					animated = true;
					StartCoroutine(SpriteChangeAnimation(-1));
				} else {
					SpriteChange(-1);
				}
			}
		}
	}
	public void OnEndDrag(PointerEventData data) {
		changed = false;
	}

	public void OnPointerClick(PointerEventData pointerEventData) {
		// Ignored while a drag step still holds changed.
		if ( isBanner && !changed ) {
			BannerClick();
		}
	}

	// Update is called once per frame
	public void Update () {
		if ( autoChange ) {
			// frame counts idle frames only and resets while a step is busy. Example: 120 at 60
			// fps is about two seconds.
			if ( frame >= autoChangeFrame ) {
				if ( !changed && !animated ) {
					changed = true;
					autoChangeStart = true;
					if ( slideAnimation ) {
						animated = true;
						StartCoroutine(SpriteChangeAnimation(1));
					} else {
						SpriteChange(1);
						changed = false;
						autoChangeStart = false;
					}
				}
				// Reset even when the step was skipped because of a busy flag.
				frame = 0;
			} else if ( !changed && !animated ) {
				frame++;
			} else {
				frame = 0;
			}
		}
	}

	void SpriteChange(int add) {
		// Wraps at both ends. Example: with 3 sprites, index 2 plus 1 gives 0, and 0 minus 1 gives
		// 2.
		spritesNo += add;
		if (spritesNo >= sprites.Length) {
			spritesNo = 0;
		} else if (spritesNo < 0) {
			spritesNo = sprites.Length - 1;
		}
		targetImage.sprite = sprites[spritesNo];
		if ( setNativeSize ) {
			targetImage.SetNativeSize();
		}
		
		if ( showEffect ) {
			// Parented with worldPositionStays false, so the effect's local position is zero
			// inside TargetEffectView. It is destroyed after one real-time second.
			GameObject obj = Instantiate (EffectPrefab, new Vector3 (0, 0, 0) , transform.rotation) as GameObject ;
			obj.name=  "Effect";
			obj.transform.SetParent(TargetEffectView.transform, false);
			StartCoroutine(DestroyEffect(obj));
		}
	}

	public void SpriteChangeButton(int add) {
		if ( !changed && !animated ) {
			changed = true;
			autoChangeStart = true;
			if ( slideAnimation ) {
				animated = true;
				StartCoroutine(SpriteChangeAnimation(add));
			} else {
				SpriteChange(add);
				changed = false;
				autoChangeStart = false;
			}
		}
	}

	IEnumerator DestroyEffect(GameObject obj) {
		yield return new WaitForSecondsRealtime(1);
		Destroy(obj);
	}

	IEnumerator SpriteChangeAnimation(int add) {
		Vector2 vec2 = targetImage.gameObject.transform.localPosition;
		// On-screen width in local units: sizeDelta.x times the local x scale.
		int targetWidth = (int)(targetImage.gameObject.GetComponent<RectTransform>().sizeDelta.x * targetImage.gameObject.GetComponent<RectTransform>().transform.localScale.x);

		int frame = animationframe / 2;
		int dir = 0;
		if (add>0){
			dir = 1;
		} else {
			dir = -1;
		}
		for ( int i = 0;i<frame;i++ ) {
			targetImage.gameObject.transform.SetLocalPositionX(vec2.x - (((targetWidth/2)/frame)*(i))*dir);
			targetImage.color = new Color(targetImage.color.r, targetImage.color.g, targetImage.color.b, 1f-((1f/frame)*i));
			yield return null;
		}
		targetImage.gameObject.transform.SetLocalPositionX(vec2.x - ((targetWidth/2))*dir);
		targetImage.color = new Color(targetImage.color.r, targetImage.color.g, targetImage.color.b, 0f);
		// The sprite swaps while the image is fully transparent and offset by half its width.
		SpriteChange(add);
		yield return null;
		for ( int i = 0;i<=frame;i++ ) {
			targetImage.gameObject.transform.SetLocalPositionX(vec2.x + (targetWidth/2)*dir - ((targetWidth/2)/frame)*(i)*dir);
			targetImage.color = new Color(targetImage.color.r, targetImage.color.g, targetImage.color.b, 1f/frame*i);
			yield return null;
		}
		targetImage.gameObject.transform.SetLocalPositionX(vec2.x);
		targetImage.color = new Color(targetImage.color.r, targetImage.color.g, targetImage.color.b, 1f);
		yield return null;
		// For drag steps, changed stays set, so a single drag cannot trigger a second step.
		animated = false;
		// オートチェンジだったらここで問題なく動かしていいはず
		if ( autoChangeStart ) {
			changed = false;
			autoChangeStart = false;
		}
	}

	// バナー時　タップすると遷移
	public void BannerClick() {
		AudioManager.Instance.PlaySysSEStart("sysse_ok");
		// changeScenes must be set through SetChangeSceneList, with one entry per sprite index.
		changeSceneAsync.LoadSceneAsync(changeScenes[spritesNo]);
	}

	public void SetSprites(Sprite[] _sprites) {
		sprites = _sprites;
		// Keeps the current index, so the new array must be at least that long.
		targetImage.sprite = sprites[spritesNo];
		targetImage.SetNativeSize();
	}

	public void SetChangeSceneList(string[] strArray) {
		changeScenes = strArray;
	}
}
