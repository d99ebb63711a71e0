/*
 * Runs an intro in which this object rises along its up axis, slowing near MaxHeight, while the
 * camera eases toward a point above it. Timers and height thresholds start a deep sound, a surface
 * sound and the Theme object. Once the rise nearly stops or a key is pressed, audio fades,
 * fade.FadeOut is set, and after DelayAfterStop MapToLoad loads asynchronously.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class TextMove : MonoBehaviour {
	public float MaxHeight;
	public float SplashHeight;
	public float ThemeHeight;
	public float MoveSpeed = 5;
	public float DelayAfterStop = 4;
	public string MapToLoad = "MainMenu";
	
	float dtimer = 0.0f;
	public GameObject Theme;
	public AudioClip DeepSound, SurfaceSound;
	public AudioSource source, source2;
	float timer = 0.0f;
	bool playdeep = false, playsurface = false;
	public Transform Cam;
	public Fading fade;
	bool faded = false;
	bool lstart = false;
	bool skip = false;
	bool impatientfag = false;
	public Transform LoadingText;
	AsyncOperation asyn;
	
	void Start () {
		asyn = new AsyncOperation();
		lstart = true;
		playdeep = true;
		playsurface = true;
	}
	bool load = false;
	int fctoun = 0;
	int sl = 0;
	// Update is called once per frame
	void Update () {
		// sl is checked before it is incremented, so LoadSceneAsync is issued on the third Update
		// after load is set, with LoadingText shown meanwhile.
		if(load){
			LoadingText.gameObject.SetActive(true);
			//tries to fix loading getting stuck at 91%
			if(sl>1){
				load = false;
				Application.backgroundLoadingPriority = ThreadPriority.Normal;
				asyn = SceneManager.LoadSceneAsync(MapToLoad);
			}
			 sl++;
		}
		timer+=Time.deltaTime;
		if(Input.anyKey)
			impatientfag = true;
		if(impatientfag&&!fade.FadeIn)
			skip = true;
		if(timer>6&&playdeep){
			playdeep = false;
			source.clip = DeepSound;
			source.Play();
		}
		if(Cam){
			Vector3 d = transform.position;
			d.y+=8;
			d.z-=0.5f;
			Cam.rotation = Quaternion.Lerp(Cam.rotation,Quaternion.LookRotation(d-Cam.position),2*Time.deltaTime);
		}
		// Half the remaining distance, capped at 2: 10 units below MaxHeight gives dif 1 and speed
		// 5 at the default MoveSpeed; 0.1 below gives 0.05, which counts as stopped.
		float dif = Mathf.Min(2,MaxHeight-transform.position.y)*0.5f;
		if(transform.position.y>ThemeHeight){
			Theme.SetActive(true);
		}
		if(dif<0.1f||skip){
			dtimer+=Time.deltaTime;
			source.volume-=Time.deltaTime;
			// A skip jumps dtimer forward: with DelayAfterStop 4 and fadespeed 1 it becomes 3, so
			// the fade-out starts on a following frame.
			if(skip&&dtimer<DelayAfterStop-fade.fadespeed){
				dtimer = DelayAfterStop-fade.fadespeed;
				skip = false;
			}	
			if(source2)
				source2.volume-=Time.deltaTime;
			if(fade&&!faded&&dtimer>DelayAfterStop-fade.fadespeed){
				fade.FadeOut = true;
				faded = true;
			}
			// Clearing lstart makes this fire once and switches OnGUI to its loading label.
			if(dtimer>DelayAfterStop&&lstart){
				load = true;
				lstart = false;
			}
		}
		if(transform.position.y>SplashHeight&&playsurface){
			source.clip = SurfaceSound;
			source.Play();
			source.pitch = 0.8f;
			playsurface = false;
		}
		float vel = MoveSpeed*dif;
		transform.position+=transform.up*vel*Time.deltaTime;
	}
	void OnGUI () {
		if(!lstart||load){
			GUI.skin.label.fontSize = 20;
			if(!load){
				GUI.Label (new Rect (10,10,600, 40),"Loading.. "+(int)(asyn.progress*100+10)+"%");
			}
			else{
				GUI.Label (new Rect (10,10,600, 40),"Loading.. "+(1)+"%");
			}
		}
	}
}
