using UnityEngine;



public class FurnitureRandomizer : MonoBehaviour
{
    public FurnitureRandomizerHandler.Type type;

    // Start is called before the first frame update
    void Start()
    {
        // Inactive objects are skipped; a child named "Quad" is required, since it gives the spawn
        // position and yaw.
        if (gameObject.activeInHierarchy)
        {
            var newObj = Instantiate(FurnitureRandomizerHandler.instance.GetRandom(type));
            newObj.transform.SetParent(transform);
            newObj.transform.position = transform.Find("Quad").transform.position;
            newObj.transform.rotation = Quaternion.Euler(0, transform.Find("Quad").transform.eulerAngles.y, 0);
            transform.Find("Quad").gameObject.GetComponent<Renderer>().enabled = false;
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
