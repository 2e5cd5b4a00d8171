/*
 * Parses a script line's bracketed tag for standing-picture commands and loads background and CG
 * images for ADVManager. CheckAndGetBustPosition maps a position keyword to a horizontal pixel
 * offset scaled from half of canvasReferenceResolution.x. CheckBustUpShowAndHide reports whether
 * the tag holds any show, hide or face keyword. The two image loaders walk sources in an order set
 * by WebPreViewScript.preViewMode (preview server, local file through filemanager, asset bundle,
 * Resources folder) and return the first hit wrapped in Texture2D_Sprite.
 */
using UnityEngine;
using System.IO;

public partial class ADVManager : MonoBehaviour
{
    // tmp内の立ち絵の位置指定の文字列をチェックして、位置指定を返す処理。
    // 戻り値は、立ち絵の位置の指定がない場合は、(9999,9999)
    private Vector2 CheckAndGetBustPosition(string tmp)
    {
        // 9999 marks "no position given"; pos_y is never reassigned, so the returned y is always
        // 9999, while x stays 9999 only when no keyword below matches.
        float pos_x = 9999.0f;
        float pos_y = 9999.0f;

        // 背景画像が画面いっぱいに表示されるCanvasのサイズ(x:960,y:540)のを基準に考える
        //   ⇒ 立ち絵の最大表示幅は1520だった。
        if (tmp.IndexOf(" 左外７ ") != -1 || tmp.IndexOf(" 左外７]") != -1) { pos_x = -(int)((int)(canvasReferenceResolution.x / 2) * 2.8125f); }
        // Each keyword must have a space before it and a space or ']' after it, so " 左外 " does not
        // match inside " 左外６ ", and a keyword directly after '[' is not found; tmp must not be
        // null, since IndexOf is called on it.
        if (tmp.IndexOf(" 左外６ ") != -1 || tmp.IndexOf(" 左外６]") != -1) { pos_x = -(int)((int)(canvasReferenceResolution.x / 2) * 2.5625f); }
        if (tmp.IndexOf(" 左外５ ") != -1 || tmp.IndexOf(" 左外５]") != -1) { pos_x = -(int)((int)(canvasReferenceResolution.x / 2) * 2.2708f); }
        if (tmp.IndexOf(" 左外４ ") != -1 || tmp.IndexOf(" 左外４]") != -1) { pos_x = -(int)((int)(canvasReferenceResolution.x / 2) * 1.8750f); }
        if (tmp.IndexOf(" 左外３ ") != -1 || tmp.IndexOf(" 左外３]") != -1) { pos_x = -(int)((int)(canvasReferenceResolution.x / 2) * 1.6250f); }
        if (tmp.IndexOf(" 左外２ ") != -1 || tmp.IndexOf(" 左外２]") != -1) { pos_x = -(int)((int)(canvasReferenceResolution.x / 2) * 1.3333f); }
        // Checks run in order and each match overwrites pos_x, so if a line holds several keywords
        // the last matching check wins, e.g. both " 左 " and " 右 " gives the right-hand value.
        if (tmp.IndexOf(" 左外 ") != -1 || tmp.IndexOf(" 左外]") != -1) { pos_x = -(int)((int)(canvasReferenceResolution.x / 2) * 0.9375f); }
        if (tmp.IndexOf(" 左奥 ") != -1 || tmp.IndexOf(" 左奥]") != -1) { pos_x = -(int)((int)(canvasReferenceResolution.x / 2) * 0.6875f); }
        // Half-width is truncated to int first, then the product is truncated toward zero and
        // negated, so left and right values mirror; with x=960, half is 480 and 480*0.39583 =
        // 189.998, giving -189 here and 189 for the right-hand check.
        if (tmp.IndexOf(" 左 ") != -1 || tmp.IndexOf(" 左]") != -1) { pos_x = -(int)((int)(canvasReferenceResolution.x / 2) * 0.39583f); }
        // 中央
        if (tmp.IndexOf(" 左中 ") != -1 || tmp.IndexOf(" 左中]") != -1) { pos_x = -(int)((int)(canvasReferenceResolution.x / 2) * 0.15625f); }
        // Centre is a fixed 0 whatever the canvas width.
        if (tmp.IndexOf(" 中 ") != -1   || tmp.IndexOf(" 中]") != -1 ) { pos_x = (int)(0.0f); }
        if (tmp.IndexOf(" 右中 ") != -1 || tmp.IndexOf(" 右中]") != -1) { pos_x = (int)((int)(canvasReferenceResolution.x / 2) * 0.15625f); }
        // 右
        if (tmp.IndexOf(" 右 ") != -1   || tmp.IndexOf(" 右]") != -1 ) { pos_x = (int)((int)(canvasReferenceResolution.x / 2) * 0.39583f); }
        if (tmp.IndexOf(" 右奥 ") != -1 || tmp.IndexOf(" 右奥]") != -1) { pos_x = (int)((int)(canvasReferenceResolution.x / 2) * 0.6875f); }
        if (tmp.IndexOf(" 右外 ") != -1 || tmp.IndexOf(" 右外]") != -1) { pos_x = (int)((int)(canvasReferenceResolution.x / 2) * 0.9375f); }
        // The largest factor, 2.8125, puts the picture at 480*2.8125 = 1350 px from centre for a
        // 960-wide canvas.
        if (tmp.IndexOf(" 右外２ ") != -1 || tmp.IndexOf(" 右外２]") != -1) { pos_x = (int)((int)(canvasReferenceResolution.x / 2) * 1.3333f); }
        if (tmp.IndexOf(" 右外３ ") != -1 || tmp.IndexOf(" 右外３]") != -1) { pos_x = (int)((int)(canvasReferenceResolution.x / 2) * 1.6250f); }
        if (tmp.IndexOf(" 右外４ ") != -1 || tmp.IndexOf(" 右外４]") != -1) { pos_x = (int)((int)(canvasReferenceResolution.x / 2) * 1.8750f); }
        if (tmp.IndexOf(" 右外５ ") != -1 || tmp.IndexOf(" 右外５]") != -1) { pos_x = (int)((int)(canvasReferenceResolution.x / 2) * 2.2708f); }
        if (tmp.IndexOf(" 右外６ ") != -1 || tmp.IndexOf(" 右外６]") != -1) { pos_x = (int)((int)(canvasReferenceResolution.x / 2) * 2.5625f); }
        if (tmp.IndexOf(" 右外７ ") != -1 || tmp.IndexOf(" 右外７]") != -1) { pos_x = (int)((int)(canvasReferenceResolution.x / 2) * 2.8125f); }

        return new Vector2(pos_x, pos_y);
    }


    /// <summary>
    /// Holds the loader result; the shown code sets at most one field, because sprite lookups run
    /// only after the texture lookups return null, and both stay null when nothing is found.
    /// </summary>
    struct Texture2D_Sprite {
        public Texture2D   texture;
        public Sprite      sprite;
    }
    /// <summary>
    /// Every source is tried with filename first and then with filename_whithout_stagetime before
    /// moving to the next source, so a time-of-day variant wins over the plain image wherever both
    /// exist.
    /// </summary>
    private Texture2D_Sprite GetTexture2D_Sprite_BG (string filename, string filename_whithout_stagetime)
    {
        Texture2D tex2 = null;
        Sprite    spr2 = null;
        // Server-only mode never falls back to local files or built-in assets; if both names miss,
        // texture and sprite are both null.
        if (WebPreViewScript.preViewMode == WebPreViewScript.PreViewMode.ServerOnly)
        {
            // The preview server request uses the name as given, appended to the URL and BG
            // folder, through the AutoExtention helper.
            tex2 = GetTexture2DorSprite.Texture2DFromWebRequestAutoExtention(WebPreViewScript.preViewFileURL + WebPreViewScript.preViewFileDir_BG + filename);
            if (tex2 == null) {
                tex2 = GetTexture2DorSprite.Texture2DFromWebRequestAutoExtention(WebPreViewScript.preViewFileURL + WebPreViewScript.preViewFileDir_BG + filename_whithout_stagetime);
            }
        }
        else if (WebPreViewScript.preViewMode == WebPreViewScript.PreViewMode.ServerAndLocalAndBuildIn)
        {
            // Server and local sources are tried before any built-in asset, so a file on the
            // server or on disk overrides a bundled one of the same name.
            tex2 = GetTexture2DorSprite.Texture2DFromWebRequestAutoExtention(WebPreViewScript.preViewFileURL + WebPreViewScript.preViewFileDir_BG + filename);
            if (tex2 == null) {
                tex2 = GetTexture2DorSprite.Texture2DFromWebRequestAutoExtention(WebPreViewScript.preViewFileURL + WebPreViewScript.preViewFileDir_BG + filename_whithout_stagetime);
            }
            if (tex2 == null) {
                // Local lookup goes through FileManager.URI plus the BG path from filemanager.
                tex2 = GetTexture2DorSprite.Texture2DFromWebRequest(FileManager.URI + this.filemanager.BGFilePath(filename));
                if (tex2 == null) {
                    tex2 = GetTexture2DorSprite.Texture2DFromWebRequest(FileManager.URI + this.filemanager.BGFilePath(filename_whithout_stagetime));
                }
            }
            if (tex2 == null)
            {
                // Bundles and Resources are looked up by asset name, so the extension is stripped
                // before the search.
                spr2 = MyAssetBundleManager.GetAssetBundleBG(Path.GetFileNameWithoutExtension(filename));
                if (spr2 == null) {
                    spr2 = MyAssetBundleManager.GetAssetBundleBG(Path.GetFileNameWithoutExtension(filename_whithout_stagetime));
                    if (spr2 == null) {
                        // Resources paths are relative to a Resources folder, here its "bg"
                        // subfolder; Resources.Load returns null when no asset matches, which
                        // drives the next fallback.
                        spr2 = (Sprite)Resources.Load<Sprite>("bg/" + Path.GetFileNameWithoutExtension(filename));
                        if (spr2 == null) {
                            spr2 = (Sprite)Resources.Load<Sprite>("bg/" + Path.GetFileNameWithoutExtension(filename_whithout_stagetime));
                        }
                    }
                }
            }
        }
        else if (WebPreViewScript.preViewMode == WebPreViewScript.PreViewMode.LocalAndBuildIn)
        {
            // Same as the previous branch without the server step.
            tex2 = GetTexture2DorSprite.Texture2DFromWebRequest(FileManager.URI + this.filemanager.BGFilePath(filename));
            if (tex2 == null) {
                tex2 = GetTexture2DorSprite.Texture2DFromWebRequest(FileManager.URI + this.filemanager.BGFilePath(filename_whithout_stagetime));
            }
            if (tex2 == null)
            {
                spr2 = MyAssetBundleManager.GetAssetBundleBG(Path.GetFileNameWithoutExtension(filename));
                if (spr2 == null) {
                    spr2 = MyAssetBundleManager.GetAssetBundleBG(Path.GetFileNameWithoutExtension(filename_whithout_stagetime));
                    if (spr2 == null) {
                        spr2 = (Sprite)Resources.Load<Sprite>("bg/" + Path.GetFileNameWithoutExtension(filename));
                        if (spr2 == null) {
                            spr2 = (Sprite)Resources.Load<Sprite>("bg/" + Path.GetFileNameWithoutExtension(filename_whithout_stagetime));
                        }
                    }
                }
            }
        }
        else
        {
            // BuildInOnly
            spr2 = MyAssetBundleManager.GetAssetBundleBG(Path.GetFileNameWithoutExtension(filename));
            // Any mode not matched above lands here and only built-in assets are searched, so
            // texture is always null in this branch.
            if (spr2 == null) {
                spr2 = MyAssetBundleManager.GetAssetBundleBG(Path.GetFileNameWithoutExtension(filename_whithout_stagetime));
                if (spr2 == null) {
                    spr2 = (Sprite)Resources.Load<Sprite>("bg/" + Path.GetFileNameWithoutExtension(filename));
                    if (spr2 == null) {
                        spr2 = (Sprite)Resources.Load<Sprite>("bg/" + Path.GetFileNameWithoutExtension(filename_whithout_stagetime));
                    }
                }
            }
        }

        // Callers must check which field is set; a null texture alone does not mean the image is
        // missing.
        var tex2_spr = new Texture2D_Sprite() { texture = tex2,  sprite = spr2 };
        return tex2_spr;
    }




    /// <summary>
    /// Follows the BG loader's source order, but with a single name and no stage-time fallback,
    /// using the CG folder, CG path and "cg/" Resources subfolder.
    /// </summary>
    private Texture2D_Sprite GetTexture2D_Sprite_CG (string filename)
    {
        Texture2D tex2 = null;
        Sprite    spr2 = null;
        if (WebPreViewScript.preViewMode == WebPreViewScript.PreViewMode.ServerOnly)
        {
            // Server-only mode has a single attempt; a miss leaves both fields null.
            tex2 = GetTexture2DorSprite.Texture2DFromWebRequestAutoExtention(WebPreViewScript.preViewFileURL + WebPreViewScript.preViewFileDir_CG + filename);
        }
        else if (WebPreViewScript.preViewMode == WebPreViewScript.PreViewMode.ServerAndLocalAndBuildIn)
        {
            tex2 = GetTexture2DorSprite.Texture2DFromWebRequestAutoExtention(WebPreViewScript.preViewFileURL + WebPreViewScript.preViewFileDir_CG + filename);
            if (tex2 == null) {
                // Reached only after the server request returns null.
                tex2 = GetTexture2DorSprite.Texture2DFromWebRequest(FileManager.URI + this.filemanager.CGFilePath(filename));
            }
            if (tex2 == null)
            {
                spr2 = MyAssetBundleManager.GetAssetBundleCG(Path.GetFileNameWithoutExtension(filename));
                if (spr2 == null) {
                    spr2 = (Sprite)Resources.Load<Sprite>("cg/" + Path.GetFileNameWithoutExtension(filename));
                }
            }
        }
        else if (WebPreViewScript.preViewMode == WebPreViewScript.PreViewMode.LocalAndBuildIn)
        {
            // The local file is tried first; built-in sprites are searched only when it is absent.
            tex2 = GetTexture2DorSprite.Texture2DFromWebRequest(FileManager.URI + this.filemanager.CGFilePath(filename));
            if (tex2 == null)
            {
                spr2 = MyAssetBundleManager.GetAssetBundleCG(Path.GetFileNameWithoutExtension(filename));
                if (spr2 == null) {
                    spr2 = (Sprite)Resources.Load<Sprite>("cg/" + Path.GetFileNameWithoutExtension(filename));
                }
            }
        }
        else
        {
            // BuildInOnly
            spr2 = MyAssetBundleManager.GetAssetBundleCG(Path.GetFileNameWithoutExtension(filename));
            // Bundle first, then the Resources folder.
            if (spr2 == null) {
                spr2 = (Sprite)Resources.Load<Sprite>("cg/" + Path.GetFileNameWithoutExtension(filename));
            }
        }

        // As with backgrounds, at most one field is set.
        var tex2_spr = new Texture2D_Sprite() { texture = tex2, sprite = spr2 };
        return tex2_spr;
    }



    //////////////////////////////////////////////////////////////////////////////////////////////////

    // 立ち絵を表示消去するか否かをチェックする処理
    private bool CheckBustUpShowAndHide(string tmp)
    {
        // The same delimiter rule applies: each keyword needs a leading space and a trailing space
        // or ']', so " 出 " and " 出右 " are separate entries and both must be listed; an empty
        // string matches nothing and a null tmp throws.
        if (tmp.IndexOf(" 出 ") != -1 || tmp.IndexOf(" 出]") != -1 || 
            tmp.IndexOf(" 出右 ") != -1 || tmp.IndexOf(" 出右]") != -1 ||
            tmp.IndexOf(" 出右速 ") != -1 || tmp.IndexOf(" 出右速]") != -1 ||
            tmp.IndexOf(" 出右遅 ") != -1 || tmp.IndexOf(" 出右遅]") != -1 ||
            tmp.IndexOf(" 出左 ") != -1 || tmp.IndexOf(" 出左]") != -1 || 
            tmp.IndexOf(" 出左速 ") != -1 || tmp.IndexOf(" 出左速]") != -1 ||
            tmp.IndexOf(" 出左遅 ") != -1 || tmp.IndexOf(" 出左遅]") != -1 || 
            tmp.IndexOf(" 立ち上がり ") != -1 || tmp.IndexOf(" 立ち上がり]") != -1 || 
            tmp.IndexOf(" 立ち上がり速 ") != -1 || tmp.IndexOf(" 立ち上がり速]") != -1 || 
            tmp.IndexOf(" 立ち上がり遅 ") != -1 || tmp.IndexOf(" 立ち上がり遅]") != -1 || 
            tmp.IndexOf(" しゃがみ ") != -1 || tmp.IndexOf(" しゃがみ]") != -1 || 
            tmp.IndexOf(" しゃがみ速 ") != -1 || tmp.IndexOf(" しゃがみ速]") != -1 || 
            tmp.IndexOf(" しゃがみ遅 ") != -1 || tmp.IndexOf(" しゃがみ遅]") != -1 || 

            tmp.IndexOf(" 消 ") != -1 || tmp.IndexOf(" 消]") != -1 || 
            tmp.IndexOf(" 消右 ") != -1 || tmp.IndexOf(" 消右]") != -1 || 
            tmp.IndexOf(" 消右速 ") != -1 || tmp.IndexOf(" 消右速]") != -1 || 
            tmp.IndexOf(" 消右遅 ") != -1 || tmp.IndexOf(" 消右遅]") != -1 || 
            tmp.IndexOf(" 消左 ") != -1 || tmp.IndexOf(" 消左]") != -1 || 
            tmp.IndexOf(" 消左速 ") != -1 || tmp.IndexOf(" 消左速]") != -1 || 
            tmp.IndexOf(" 消左遅 ") != -1 || tmp.IndexOf(" 消左遅]") != -1 || 
            tmp.IndexOf(" 立ち上がり消 ") != -1 || tmp.IndexOf(" 立ち上がり消]") != -1 || 
            tmp.IndexOf(" 立ち上がり消速 ") != -1 || tmp.IndexOf(" 立ち上がり消速]") != -1 || 
            tmp.IndexOf(" 立ち上がり消遅 ") != -1 || tmp.IndexOf(" 立ち上がり消遅]") != -1 || 
            tmp.IndexOf(" しゃがみ消 ") != -1 || tmp.IndexOf(" しゃがみ消]") != -1 || 
            tmp.IndexOf(" しゃがみ消速 ") != -1 || tmp.IndexOf(" しゃがみ消速]") != -1 || 
            tmp.IndexOf(" しゃがみ消遅 ") != -1 || tmp.IndexOf(" しゃがみ消遅]") != -1 ||

            tmp.IndexOf(" 顔 ") != -1 || tmp.IndexOf(" 顔]") != -1) {
            // One match is enough; which keyword matched is not reported.
            return true;
        }
        // No show, hide or face keyword was found in the line.
        return false;
    }
}
