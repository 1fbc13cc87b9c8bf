using UnityEngine;

public class UI_Control : MonoBehaviour {

    // Use this for initialization
    void Start () {
	
	}

    // Update is called once per frame
    void Update () {
	
	}

    
    public void onCLick()
    {
        Debug.Log("sdfsdfsdfdsfdf");
    }


    
}
