/*
 * One row of the still registration tool, whose add, delete and move buttons pass the row's number
 * to CreateStillManager.
 */
using UnityEngine;
using UnityEngine.UI;

// スチル登録ツールの1行（CreateStillManagerが生成して番号を振る）
public class CreateStillRegistration : MonoBehaviour {

    public CreateStillManager stillManager;
    public int stillRegistrationNo;

    public Text stillNoText;
    public InputField stillFileName;
    public Dropdown openType;
    public InputField thumnail_open;
    public InputField thumnail_close;
    public InputField thumnail_default;

    // 行のボタンから呼ぶ：下に1行追加
    public void PushAdd()
    {
        stillManager.AddStillRegistration(stillRegistrationNo + 1);
    }

    // 行のボタンから呼ぶ：この行を削除
    public void PushDelete()
    {
        // Destroy only lands at the end of the frame, so unparenting first takes the row out
        // before the manager renumbers.
        transform.SetParent(null);
        Destroy(gameObject);
        stillManager.UpdateStillRegistration(stillRegistrationNo);
    }

    // 行のボタンから呼ぶ：上下に移動
    public void PushMove(int add)
    {
        // add is the step, so -1 aims at the row numbered one less.
        stillManager.ChangeInsertStillRegistration(stillRegistrationNo, stillRegistrationNo + add);
    }
}
