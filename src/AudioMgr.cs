/*
 * Loops the assigned music on this object's AudioSource and spawns temporary positioned sound
 * effects. Instance returns the first AudioMgr to run Start; later instances do not replace it.
 */
using UnityEngine;

public class AudioMgr : MonoBehaviour {
	
	public AudioClip music;
	public bool isSfxMute = false;	
	public float sfxVolumn = 1.0f;

	private static AudioMgr instance = null;
	public static AudioMgr Instance(){return instance;}
	
	void Start () {
		if(instance == null){
			instance = this;
		}
		audio.clip = music;
		audio.loop = true;
		audio.Play();
	}
	
	public void PlaySfx(Vector3 pos, AudioClip sfx) {
		if(isSfxMute) return;
		
		GameObject soundObj = new GameObject("Sfx");
		soundObj.transform.position = pos;
		
		AudioSource aSource = soundObj.AddComponent<AudioSource>();
		aSource.Stop();
		aSource.clip = sfx;
		aSource.minDistance = 5;
		aSource.maxDistance = 20;
		aSource.volume = sfxVolumn;
		aSource.Play();
		
		// The temporary object lives exactly as long as the clip, so each effect removes itself.
		Destroy(soundObj, sfx.length);
	}
}
