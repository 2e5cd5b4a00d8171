// Stand-in for SpriteStudio 5's player component (Script_SpriteStudio_Root): no animation data or drawing here;
// AnimationPlay "plays" for a fixed short time, then calls FunctionPlayEnd as SpriteStudio does at the play's end
// (a callback answering false has the root's object destroyed; true keeps it).
using UnityEngine;

public class Script_SpriteStudio_Root : MonoBehaviour
{
    public delegate bool FunctionCallBackPlayEnd(Script_SpriteStudio_Root InstanceRoot, GameObject ObjectControl);

    /// <summary>How long one play lasts, in (simulated) seconds.</summary>
    public const float PlayTime = 0.5f;

    public FunctionCallBackPlayEnd FunctionPlayEnd;
    float endTime = -1f;

    public bool AnimationPlay()
    {
        // AnimationPlay takes no arguments in this stub, and a play always ends after PlayTime
        // whatever the animation.
        endTime = Time.time + PlayTime;
        return true;
    }

    // virtual: the engine stand-in calls a stand-in component's messages only when they are virtual
    protected virtual void LateUpdate()
    {
        if (endTime < 0f || Time.time < endTime) return;
        endTime = -1f;
        if (FunctionPlayEnd != null && !FunctionPlayEnd(this, null)) Destroy(gameObject);
    }
}
