/*
 * Load starts a coroutine that asks Resources for a GameObject asynchronously, logs its progress
 * once per frame until the request finishes, and then instantiates the loaded prefab.
 */
using System.Collections;
using UnityEngine;

public class ResourcesAsyncLoader : MonoBehaviour
{
	public bool load;

	private void Start()
	{
		
	}

	public void Load(string path)
	{
		StartCoroutine(AsyncLoadResources(path));
	}

	private IEnumerator AsyncLoadResources(string path)
	{
		ResourceRequest resourcesRequest = Resources.LoadAsync(path, typeof(GameObject));

		// Loading
		while (!resourcesRequest.isDone)
		{
			Debug.Log("Loading progress: " + resourcesRequest.progress.ToString());
			yield return null;
		}

		// Don't forget the typecast!
		Debug.Log("done");
		Instantiate(resourcesRequest.asset as GameObject);
	}

	private void Update()
	{
		
	}
}
