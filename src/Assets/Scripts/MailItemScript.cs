/*
 * Holds the UI references for one row of the present list, which MailManager fills with a time,
 * description, item icon and receive button after creating the row from a prefab.
 */
using LitJson;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;
using AWSI = Amazon.CognitoIdentity;
using AWSS3 = Amazon.S3;
using Debug = UnityEngine.Debug;


//--------------------
public class MailItemScript : MonoBehaviour
{
    public Text                titleText;
    public Text                DescriptionText;
    public GameObject          itemIconObject;
    public Button              recieveButton;
}
