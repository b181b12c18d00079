/*
 * Hides every renderer under this object that is currently enabled and re-enables exactly those
 * once the timer, counted down by frame time in Update, runs out; renderers that were already
 * disabled stay disabled.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShowMeshAfterDelay : MonoBehaviour
{
	public void Hide(float t)
	{
		timer = t;
		foreach (Renderer renderer in base.GetComponentsInChildren<Renderer>())
		{
			if (renderer.enabled)
			{
				renderer.enabled = false;
				hiddenRenderers.Add(renderer);
			}
		}
	}

	private void Update()
	{
		if (timer > 0f)
		{
			timer -= 1f * Time.deltaTime;
			if (timer <= 0f)
			{
				foreach (Renderer renderer in hiddenRenderers)
				{
					renderer.enabled = true;
				}
				hiddenRenderers.Clear();
			}
		}
	}

	public float timer;

	public List<Renderer> hiddenRenderers = new List<Renderer>();
}
