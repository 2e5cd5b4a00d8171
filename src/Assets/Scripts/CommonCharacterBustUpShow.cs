/*
 * Shows a character bust-up built from two prefabs loaded from Resources under "chara/", one for
 * the body and one for the face, picked from the serialized fileList by the index fileNo. Start
 * takes the index from NBPTMainSystem.selectCharaNumber. ChangeBustUp clamps a given index and
 * ChangeBustUpAddNum wraps it, and both end in BustUpShow. BustUpShow destroys the previous pair,
 * instantiates the new one and passes the face instance to the body's charatest component.
 */
using System.Collections.Generic;
using UnityEngine;

using System;
using System.IO;

public class CommonCharacterBustUpShow : MonoBehaviour {

    public GameObject CharaCreateParent;
    public GameObject FaceCreateParent;
    GameObject obj;
    GameObject faceobj;
    int fileNo;
    [System.Serializable]
    public class File
    {
        public string FileName;
        public string FaceFileName;
        //顔部分に呼ばれた時のオフセット
        public int firstFaceNo;
    }
    public List<File> fileList = new List<File>();

    // Use this for initialization
    void Start ()
    {
        // 選択された女性の情報にする
        fileNo = NBPTMainSystem.selectCharaNumber;
        BustUpShow();
        
    }
	
	// Update is called once per frame
	void Update ()
    {
        
	}

    public void ChangeBustUp( int no )
    {
        fileNo = no;
        // Clamps into range: with 3 entries, 5 becomes 2 and -1 becomes 0.
        if( fileNo < 0 ) fileNo = 0;
        if(fileNo >= fileList.Count)fileNo = fileList.Count-1;
        BustUpShow();
    }

    // ファイル番号を*文加算する
    public void ChangeBustUpAddNum( int num )
    {
        fileNo += num;
        // Wraps at either end before the clamp in ChangeBustUp: with 3 entries, 2+1 becomes 0 and
        // 0-1 becomes 2.
        if (fileNo < 0) fileNo = fileList.Count - 1;
        if (fileNo >= fileList.Count) fileNo = 0;

        ChangeBustUp( fileNo );
    }

    void BustUpShow()
    {
        if (obj != null)
        {
            Destroy(obj);
        }
        if(faceobj != null)
        {
            Destroy(faceobj);
        }

        string filename = fileList[fileNo].FileName;
        string facefilename = fileList[fileNo].FaceFileName;
        int firstfaceno = fileList[fileNo].firstFaceNo;
        if ( filename != null)
        {
            if(facefilename == null || facefilename == string.Empty)
            {
                // Derives the face name by inserting "_face" before the extension, so "x.prefab"
                // gives "x_face.prefab".
                facefilename = Path.GetFileNameWithoutExtension(filename) + "_face" + Path.GetExtension(filename);
            }

            


            // Only names with a .prefab extension, in any letter case, or with no extension are
            // loaded; any other file is skipped and nothing is shown.
            if ( Path.GetExtension(filename).ToUpper() == ".PREFAB" || Path.GetExtension(filename)==string.Empty)
            {
                GameObject prefabCopy = null;
                GameObject prefabCopyFace = null;
                faceobj = null;
                obj = null;

                // The face is loaded first, so that it exists when the body is built and can be
                // handed over. The Resources path uses the name without its extension.
                prefabCopyFace = (GameObject)Resources.Load("chara/"+ Path.GetFileNameWithoutExtension(facefilename));
                if(prefabCopyFace != null)
                {
                    faceobj = Instantiate(
                        prefabCopyFace,
                        new Vector3(0, 0, 0),
                        transform.rotation
                        ) as GameObject;

                    // The face is parented without keeping its world position. Its ChangeFace
                    // component then gets the entry's face offset.
                    faceobj.transform.SetParent(FaceCreateParent.transform, false);
                    //オフセット指定
                    faceobj.transform.Find("Canvas/chara/base/face").GetComponent<ChangeFace>().face_range = firstfaceno;
                }

                prefabCopy = (GameObject)Resources.Load("chara/"+ Path.GetFileNameWithoutExtension(filename));
                if (prefabCopy != null)
                {
                    obj = Instantiate(
                        prefabCopy,
                        new Vector3(0, 0, 0),
                        transform.rotation
                        ) as GameObject;

                    obj.transform.SetParent(CharaCreateParent.transform, false);

                    if (faceobj != null)
                    {
                        // The body receives the face object only if a face prefab was found.
                        obj.transform.Find("base/face").GetComponent<charatest>().SetRawImage(faceobj);
                    }
                }
            }

        }
    }
}
