/*
 * Attaches a public link string to a scene object; its Unity callbacks do nothing.
 */
using Scripts;
using UnityEngine;

namespace Assets
{
    public class WikiLink : MonoBehaviour
    {
        public string link;
        void Start()
        {
            
        }

        private void OnDrawGizmos()
        {
        }

        void Update()
        {
        }
    }
}
