/*
 * Holds settings for placing this object. type names the coordinate space, and changeType says
 * whether posX and posY are an offset or a target. Each of the three helpers handles one space and
 * keeps z where there is one.
 */
using UnityEngine;

public class IPhoneXPositionScript : MonoBehaviour {

    public bool debug = false;
    public enum Type {
        Position,
        localPosition,
        AnchoredPosition,
    }
    public Type type;
    public enum ChangeType {
        AddPos,
        SetPos,
    }
    public ChangeType changeType;
    public int posX;
    public int posY;

    private RectTransform RT=null;
	// Use this for initialization
	void Start () {
    }
	
	// Update is called once per frame
	void Update () {
		
	}

    void PositionFunc() {
        switch (changeType) {
            case ChangeType.AddPos:
                // AddPos passes the current coordinate plus posX or posY to the Add extension;
                // SetPos below passes posX and posY directly.
                this.transform.AddPosition(this.transform.position.x + posX, this.transform.position.y + posY, this.transform.position.z);
                break;
            case ChangeType.SetPos:
                this.transform.SetPosition(posX, posY, this.transform.position.z);
                break;
        }
    }

    void LocalPositionFunc() {
        switch (changeType) {
            case ChangeType.AddPos:
                this.transform.AddLocalPosition(this.transform.localPosition.x + posX, this.transform.localPosition.y + posY, this.transform.localPosition.z);
                break;
            case ChangeType.SetPos:
                this.transform.SetLocalPosition(posX, posY, this.transform.localPosition.z);
                break;
        }
    }

    /// <summary>
    /// Works on RT, which must hold this object's RectTransform before this runs.
    /// </summary>
    void AnchoredPositionFunc() {
        switch (changeType) {
            case ChangeType.AddPos:
                RT.AddAnchoredPosition(RT.anchoredPosition.x + posX, RT.anchoredPosition.y + posY);
                break;
            case ChangeType.SetPos:
                RT.SetAnchoredPosition(posX, posY);
                break;
        }
    }
}
