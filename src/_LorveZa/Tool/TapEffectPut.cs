/*
 * Plays the SpriteStudio animation on the child named "particle". It registers an end callback
 * that removes itself when the animation ends.
 */
using UnityEngine;

public class TapEffectPut : MonoBehaviour
{

    Script_SpriteStudio_Root m_ssRoot;

    GameObject ChildObj;

    public void AnimeStart()
    {
        ChildObj = this.gameObject.transform.Find("particle").gameObject;

        m_ssRoot = ChildObj.GetComponent<Script_SpriteStudio_Root>();
        m_ssRoot.AnimationPlay();
        m_ssRoot.FunctionPlayEnd = callbackPlayEnd;
    }

    // アニメーションの終了時コールバック
    bool callbackPlayEnd(Script_SpriteStudio_Root InstanceRoot, GameObject ObjectControl)
    {
        // Unregistering here means the callback fires once for each AnimeStart call.
        m_ssRoot.FunctionPlayEnd = null;
        return true;
    }
}
