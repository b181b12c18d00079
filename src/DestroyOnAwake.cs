/*
 * Removes its own GameObject as soon as the component wakes.
 */
using UnityEngine;

public class DestroyOnAwake : MonoBehaviour
{
    private void Awake() {
        Destroy(this.gameObject);
    }
    void Start()
    {
        
    }

    
    void Update()
    {
        
    }
}
