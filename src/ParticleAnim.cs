/*
 * Steps a material's main texture offset through a sprite sheet with FramesWidth columns, at FPS
 * frames per second. Each frame the x offset advances one column. When a row wraps, y moves down
 * one column width and x returns to 0. When y reaches -1, it returns to the top.
 */
using UnityEngine;

public class ParticleAnim : MonoBehaviour {


    public int FramesWidth = 8;

    public int FPS = 30;

    public Material Mat;

    Vector2 off;

    public int CurrentFrame;

    int MaxFrames;

    float ftimer;

    float frametime;

    public Vector2 size;

    int nxt;

    // Use this for initialization
    void Start () {

        off.y = 0;
        off.x = 0;

        MaxFrames = FramesWidth * FramesWidth;

        size.x = 1.0f / FramesWidth;
        size.y = (1.0f / (FramesWidth * FramesWidth));

        // At 30 FPS, a frame lasts about 0.033 seconds.
        frametime = (1.0f / FPS);

	}
	
	// Update is called once per frame
	void Update () {

        ftimer += Time.deltaTime;

        if(ftimer >= frametime)
        {
            // Resetting to 0 drops any leftover time, so at most one frame advances per Update.
            ftimer = 0;

            NewFrame();
        }

    }

    void NewFrame()
    {
        off.x += size.x;

        // With 8 columns, x steps by 0.125. After 8 steps a row wraps, and after 8 rows y hits -1,
        // giving a 64-frame cycle.
        if(off.x >= 1)
        {
            off.y -= size.x;
            off.x = 0;
        }

        if(off.y <= -1)
        {
            off.y = 0;
        }

        Mat.mainTextureOffset = off;

    }

}
