using UnityEngine;

public class DisableRendererOnStart : MonoBehaviour {

	void Start () {
        // Throws if the object has no Renderer; the object stays active and only stops drawing.
        this.GetComponent<Renderer>().enabled = false;
    }

	// Update is called once per frame
	void Update ()
    {

	}
}
