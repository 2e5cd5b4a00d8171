using UnityEngine;

public class LookAt : MonoBehaviour
{
    public Transform target;
    // Start is called before the first frame update
    void Start()
    {   
    }

    // Update is called once per frame
    void Update()
    {
        // Re-aims every frame, so the object keeps facing target as it moves.
        this.transform.LookAt(target);
    }

}
