/*
 * Shows a home-screen character with one randomly chosen comment, image and voice. Start takes the
 * selected character number and, if that character has no home voice entries, walks forward
 * through the character array with wrap-around until it finds one that does. CharacterChange does
 * the same walk in a given direction. InitVoiceDataList does the work at each step: it collects
 * the voice entries whose charaID equals the character's characterID and picks a random index.
 * CharacterImageSet and PlayVoice then read the entry at that shared index, so the list must be
 * filled and non-empty first.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class HomeCommentScript : MonoBehaviour
{
    private AudioManager audioManager;

    public Image characterImage;
    public Text commentText;

    private int characterNo = 0;

    private List<NBPTMainSystem.HomeVoiceData> voiceDataList = new List<NBPTMainSystem.HomeVoiceData>();

    private int random;

    void Start()
    {
        audioManager = AudioManager.Instance;
        characterNo = NBPTMainSystem.selectCharaNumber;
        InitVoiceDataList();

        int ii = 0;

        // まず、リストのないキャラは排除する
        if (voiceDataList.Count == 0)
        {
            // A character with no voice entries restarts the search from index 0 rather than from
            // its own number.
            characterNo = 0;
        }

        // Each pass wraps the index into range, reloads the list and stops at the first character
        // with entries; ii ends the walk after 31 passes. For example, with 3 characters where
        // only index 2 has entries, the passes check 0, then 1, then 2 and stop.
        while (true)
        {
            //　上限・下限を抑える
            if (characterNo < 0)
            {
                characterNo = NBPTMainSystem.characterGet.characters.Length - 1;
            }
            else if (characterNo >= NBPTMainSystem.characterGet.characters.Length)
            {
                characterNo = 0;
            }
            InitVoiceDataList();

            if (voiceDataList.Count != 0)
            {
                break;
            }

            ++characterNo;
            ++ii;

            // 仕様上31回以上回ることはないが、一応
            if (ii > 30)
            {
                break;
            }
        }
    }

    void Update()
    {
        
    }

    void InitVoiceDataList()
    {
        // voiceDataListを再生成
        voiceDataList.Clear();

        // Clearing first means a character with no entries ends up with a blank comment, while the
        // image and voice stay as they were.
        commentText.text = string.Empty;

        // 現在選択しているキャラクターボイスデータを検索
        for (int i = 0; i < NBPTMainSystem.homeVoiceGet.voices.Length; ++i)
        {
            NBPTMainSystem.HomeVoiceData voiceData = NBPTMainSystem.homeVoiceGet.voices[i];

            // キャラナンバーが同じ場合はコメントリストに追加
            if (voiceData.charaID == NBPTMainSystem.characterGet.characters[characterNo].characterID)
            {
                voiceDataList.Add(voiceData);
            }
        }

        // With no entries it returns before a random index is picked, so the image and voice are
        // left untouched.
        if (voiceDataList.Count == 0)
        {
            return;
        }

        // リストの中から、無作為に選ぶ
        random = Random.Range(0, voiceDataList.Count);

        // キャラクターの画像を設定
        CharacterImageSet();
        // random comes from the int overload of Random.Range, whose upper bound is exclusive, so
        // it is a valid index from 0 to Count - 1 here.
        commentText.text = voiceDataList[random].comment;

        // ボイスを再生
        PlayVoice();
    }

    /// <summary>
    /// Steps characterNo by add until a character with voice entries is found, wrapping any
    /// negative index to the last character and any index past the end to 0. For example, with 4
    /// characters, 3 + 1 becomes 0 and 0 - 1 becomes 3. After 31 failed steps it gives up with an
    /// empty list and a blank comment.
    /// </summary>
    public void CharacterChange(int add)
    {
        int ii = 0;

        // まず、リストのないキャラは排除する
        while (true)
        {
            characterNo += add;

            //　上限・下限を抑える
            if (characterNo < 0)
            {
                characterNo = NBPTMainSystem.characterGet.characters.Length - 1;
            }
            else if (characterNo >= NBPTMainSystem.characterGet.characters.Length)
            {
                characterNo = 0;
            }

            InitVoiceDataList();

            if (voiceDataList.Count != 0)
            {
                break;
            }

            ++ii;

            // 通常はないが、無限ループに陥らないように
            if (ii > 30)
            {
                break;
            }
        }
    }

    // キャラクターの画像を設定
    public void CharacterImageSet()
    {
        // The sprite is looked up by file name alone, so a path such as a/b.png becomes b. A
        // missing sprite hides the Image; a found one is resized to the sprite's own pixel size.
        characterImage.sprite = MyAssetBundleManager.GetAssetBundleUI(Path.GetFileNameWithoutExtension(voiceDataList[random].commentImage));
        if (characterImage.sprite == null)
        {
            characterImage.enabled = false;
            return;
        }

        characterImage.SetNativeSize();
        characterImage.enabled = true;
    }

    // ボイスを再生
    public void PlayVoice()
    {
        // Guards the index read below, since this public method can be called while the list is
        // empty.
        if (voiceDataList.Count == 0)
        {
            return;
        }

        StartCoroutine(audioManager.PlayVoice(Path.GetFileNameWithoutExtension(voiceDataList[random].voiceFile), string.Empty, 0));
    }
}
