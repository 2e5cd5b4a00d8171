/*
 * Scales the object from a start scale toward endscalex and endscaley in equal per-frame steps,
 * driven from Update. Awake, OnEnable and StartAutoScale each compute one step per axis as (end −
 * start) divided by a frame count. That count is time itself when calculationFrameRate is set,
 * otherwise time in milliseconds × Application.targetFrameRate / 1000. ChangeScale adds the steps
 * while changescaleend is false, then snaps x and y to the end values and sets the flag. With
 * noStartScale set, Awake and OnEnable skip this setup.
 */
using UnityEngine;

public class AutoScale : MonoBehaviour 
{
	/// <summary>
	/// True means Update does no scaling; it starts true, so nothing scales until one of the setup
	/// paths clears it.
	/// </summary>
	bool changescaleend = true;
	/// <summary>
	/// When true, time counts frames instead of milliseconds, both for the step size and for the
	/// end check in ChangeScale.
	/// </summary>
	public bool calculationFrameRate = false;
	public bool noStartScale = false;
	public float endscalex = 0.0f; //スケールの終了値
	public float endscaley = 0.0f; //スケールの終了値
	public float endscalez = 0.0f; //スケールの終了値
	public int time = 1000; //経過時間（ミリ秒）
	/// <summary>
	/// Captured once in Awake and restored by every OnEnable, so each re-enable restarts from the
	/// same size.
	/// </summary>
	Vector3 initscale;
	float addscalex = 0.0f;   //1フレームずつ加算するスケール値
	float addscaley = 0.0f;
	float addscalez = 0.0f;
	/// <summary>
	/// Frames since the last setup; Update increments it every frame, even after scaling has ended.
	/// </summary>
	int framecount = 0;
	void Awake()
	{
		if(!noStartScale){
			changescaleend = false;
			initscale = transform.localScale;
			framecount = 0;

			// Both branches give the signed difference end minus current: current 1 and end 2 give
			// 1, current 2 and end 1 give −1.
			if(transform.localScale.x > endscalex){
				addscalex = -(transform.localScale.x - endscalex);
			}else{
				addscalex = endscalex - transform.localScale.x;
			}
			if(calculationFrameRate){
				addscalex = addscalex / time;
			}else{
				// Example: time 1000 at a target of 60 fps gives 60 frames, so growing x from 1 to
				// 2 adds 1/60 ≈ 0.0167 per frame.
				addscalex = addscalex / (time / 1000f * Application.targetFrameRate); //１フレームに足すスケールの値
			}
			if(transform.localScale.y > endscaley){
				addscaley = -(transform.localScale.y - endscaley);
			}else{
				addscaley = endscaley - transform.localScale.y;
			}
			if(calculationFrameRate){
				addscaley = addscaley / time;
			}else{
				addscaley = addscaley / (time / 1000f * Application.targetFrameRate); //１フレームに足すスケールの値
			}
			if(transform.localScale.z > endscalez){
				addscalez = -(transform.localScale.z - endscalez);
			}else{
				addscalez = endscalez - transform.localScale.z;
			}
			if(calculationFrameRate){
				addscalez = addscalez / time;
			}else{
				addscalez = addscalez / (time / 1000f * Application.targetFrameRate); //１フレームに足すスケールの値
			}
		}
	}
	// Use this for initialization
	void Start () {
    }

    void OnDisable()
	{
		// After a disable, the next enable finds scaling switched on; OnEnable rebuilds the start
		// scale and steps only when noStartScale is false.
		changescaleend = false;
	}

	void OnEnable()
	{
		if(!noStartScale){
			changescaleend = false;
			// The start scale is restored before the steps are computed, so they span initscale to
			// the end values rather than whatever scale a previous run left.
			transform.localScale = initscale;
			framecount = 0;

			if(transform.localScale.x > endscalex){
				addscalex = -(transform.localScale.x - endscalex);
			}else{
				addscalex = endscalex - transform.localScale.x;
			}
			if(calculationFrameRate){
				addscalex = addscalex / time;
			}else{
				addscalex = addscalex / (time / 1000f * Application.targetFrameRate); //１フレームに足すスケールの値
			}
			if(transform.localScale.y > endscaley){
				addscaley = -(transform.localScale.y - endscaley);
			}else{
				addscaley = endscaley - transform.localScale.y;
			}
			if(calculationFrameRate){
				addscaley = addscaley / time;
			}else{
				addscaley = addscaley / (time / 1000f * Application.targetFrameRate); //１フレームに足すスケールの値
			}
			if(transform.localScale.z > endscalez){
				addscalez = -(transform.localScale.z - endscalez);
			}else{
				addscalez = endscalez - transform.localScale.z;
			}
			if(calculationFrameRate){
				addscalez = addscalez / time;
			}else{
				addscalez = addscalez / (time / 1000f * Application.targetFrameRate); //１フレームに足すスケールの値
			}
		}
	}

    // Update is called once per frame
	void Update () 
	{
		if (!changescaleend){
			ChangeScale();
		}
		framecount ++;
	}
	void ChangeScale()
	{
		//Scaleを1フレームごとに足していく
		if(framecount != 0) //最初のフレームは処理をスルー
		{
			// Frame 0 after setup is skipped; from frame 1 on, x and y get their step and 0 is
			// passed for z.
			transform.AddLocalScale (addscalex, addscaley, 0.0f);
			if(calculationFrameRate){
				// Example: time 30 with frame counting adds a step on frames 1 through 31, and on
				// frame 31 x and y are overwritten with the end values, removing any overshoot.
				if(framecount > time){
				transform.SetLocalScaleX(endscalex);
				transform.SetLocalScaleY(endscaley);
				changescaleend = true; //終了
				}
			}else{
				if(framecount > (time / 1000f * Application.targetFrameRate)){ //時間が経過したら
				transform.SetLocalScaleX(endscalex);
				transform.SetLocalScaleY(endscaley);
				changescaleend = true; //終了
				}
			}
		}
	}
	/// <summary>
	/// Stops coroutines run on this component; the scaling itself is driven by Update, not by a
	/// coroutine.
	/// </summary>
	public void AutoScaleStopAllCoroutines()
	{
		StopAllCoroutines ();
	}
	/// <summary>
	/// Starts a run from vec whatever noStartScale says: it sets the scale, resets the frame count
	/// and recomputes the steps the same way OnEnable does.
	/// </summary>
	public void StartAutoScale(Vector3 vec)
	{
		changescaleend = false;
		transform.localScale = vec;
		framecount = 0;
		
		if(transform.localScale.x > endscalex){
			addscalex = -(transform.localScale.x - endscalex);
		}else{
			addscalex = endscalex - transform.localScale.x;
		}
		if(calculationFrameRate){
			addscalex = addscalex / time;
		}else{
			addscalex = addscalex / (time / 1000f * Application.targetFrameRate); //１フレームに足すスケールの値
		}
		if(transform.localScale.y > endscaley){
			addscaley = -(transform.localScale.y - endscaley);
		}else{
			addscaley = endscaley - transform.localScale.y;
		}
		if(calculationFrameRate){
			addscaley = addscaley / time;
		}else{
			addscaley = addscaley / (time / 1000f * Application.targetFrameRate); //１フレームに足すスケールの値
		}
		if(transform.localScale.z > endscalez){
			addscalez = -(transform.localScale.z - endscalez);
		}else{
			addscalez = endscalez - transform.localScale.z;
		}
		if(calculationFrameRate){
			addscalez = addscalez / time;
		}else{
			addscalez = addscalez / (time / 1000f * Application.targetFrameRate); //１フレームに足すスケールの値
		}
    }
}
