/*
 * Keeps a RectTransform at a fixed offset from one of nine corner, edge or center anchor presets
 * when its size changes. Awake records the size, works out which preset the anchors match and sets
 * the position. LateUpdate compares the size each frame and repositions only when the integer
 * width or height differs from the stored one.
 */
using UnityEngine;

//表示画面の解像度が変更された際に強制的に座標を移動させ 指定位置を保持する為に使用
//order が遅いスクリプトによって座標が変更されまうとその瞬間ずれて表示される可能性あり
public class CommonRectTransformAdjust : MonoBehaviour {
	//リストアンカー
	public enum Type{
		TopLeft,
		TopCenter,
		TopRight,
		MiddleLeft,
		MiddleCenter,
		MiddleRight,
		BottomLeft,
		BottomCenter,
		BottomRight,
	}
	/// <summary>
	/// Stays at its default TopLeft if the anchors match none of the nine presets.
	/// </summary>
	private Type type ;
	public int addX=0 ;
	public int addY=0 ;
	private RectTransform	RT ;

	/// <summary>
	/// Last applied size, truncated to int, and compared against sizeDelta in LateUpdate.
	/// </summary>
	private int	width ;
	private int height ;

	void Awake(){
		RT = GetComponent<RectTransform> () ;
		width = ( int )RT.sizeDelta.x ;
		height = ( int )RT.sizeDelta.y ;

		SetAnchorType () ;
		ChangeAnchoredPosition () ;
	}
	void Start () {
	}
	void LateUpdate () {
		if( CheckWidthAndHeghtChange() ){
			width = ( int )RT.sizeDelta.x ;
			height = ( int )RT.sizeDelta.y ;
			ChangeAnchoredPosition () ;
		}
	}
	/// <summary>
	/// Offsets by half the size toward the inside of the anchor side, e.g. TopLeft at 200x100 gives
	/// (100,-50) before addX and addY are added. MiddleCenter has no case and stays (0,0). Odd
	/// sizes round toward zero, so width 201 gives 100.
	/// </summary>
	private void ChangeAnchoredPosition(){
		int x = 0 ;
		int y = 0 ;
		switch (type){
		case Type.TopLeft:		x=width/2		; y=-(height/2); break ;
		case Type.TopCenter:	x=0				; y=-(height/2); break ;
		case Type.TopRight:		x=-(width/2)	; y=-(height/2); break ;

		case Type.MiddleLeft:		x=(width/2)		; y=0; break ;
		case Type.MiddleRight:		x=-(width/2)	; y=0; break ;

		case Type.BottomLeft:		x=width/2		; y=height/2; break ;
		case Type.BottomCenter:		x=0				; y= height/2; break ;
		case Type.BottomRight:		x=-(width/2)	; y=height/2; break ;
		}
		RT.SetAnchoredPosition ( x+addX , y+addY) ;
	}

	private void SetAnchorType(){
		// Each check needs anchorMin and anchorMax to be equal and exact, so stretched anchors
		// match nothing.
		if(RT.anchorMax.x==0 && RT.anchorMax.y==1 && RT.anchorMin.x==0 && RT.anchorMin.y==1){
			type = Type.TopLeft ;
			return ;
		}
		if(RT.anchorMax.x==0.5f && RT.anchorMax.y==1 && RT.anchorMin.x==0.5f && RT.anchorMin.y==1){
			type = Type.TopCenter ;
			return ;
		}
		if(RT.anchorMax.x==1 && RT.anchorMax.y==1 && RT.anchorMin.x==1 && RT.anchorMin.y==1){
			type = Type.TopRight ;
			return ;
		}

		if(RT.anchorMax.x==0 && RT.anchorMax.y==0.5f && RT.anchorMin.x==0 && RT.anchorMin.y==0.5f){
			type = Type.MiddleLeft ;
			return ;
		}
		if(RT.anchorMax.x==0.5f && RT.anchorMax.y==0.5f && RT.anchorMin.x==0.5f && RT.anchorMin.y==0.5f){
			type = Type.MiddleCenter ;
			return ;
		}
		if(RT.anchorMax.x==1 && RT.anchorMax.y==0.5f && RT.anchorMin.x==1 && RT.anchorMin.y==0.5f){
			type = Type.MiddleRight ;
			return ;
		}

		if(RT.anchorMax.x==0 && RT.anchorMax.y==0 && RT.anchorMin.x==0 && RT.anchorMin.y==0){
			type = Type.BottomLeft ;
			return ;
		}
		if(RT.anchorMax.x==0.5f && RT.anchorMax.y==0 && RT.anchorMin.x==0.5f && RT.anchorMin.y==0){
			type = Type.BottomCenter ;
			return ;
		}
		if(RT.anchorMax.x==1 && RT.anchorMax.y==0 && RT.anchorMin.x==1 && RT.anchorMin.y==0){
			type = Type.BottomRight ;
			return ;
		}
	}

	private bool CheckWidthAndHeghtChange(){
		if( width != ( int )RT.sizeDelta.x  || height != ( int )RT.sizeDelta.y ) return true ;
		return false ;
	}
}
