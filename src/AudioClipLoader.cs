/*
 * Plays a clip loaded by sfx id on the attached AudioSource at start, unless the id is 0.
 */
using UnityEngine;

public class AudioClipLoader : MonoBehaviour
{
	public int sfxId;

    private void Start()
    {
        if(sfxId != 0)
        {
			GetComponent<AudioSource>().clip = AudioHandler.instance.LoadClip(sfxId);
			GetComponent<AudioSource>().Play();
		}
    }

    private void Update()
    {
        
    }
}
