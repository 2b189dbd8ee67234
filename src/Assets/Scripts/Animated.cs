/*
 * Plays a sprite-sheet animation by moving the main texture's offset and scale to one grid cell
 * per frame, choosing the cell from elapsed time and frames per second.
 */
using UnityEngine;

public class Animated : MonoBehaviour {
	
	public bool startRandom;
	
	public int uvAnimationTileX = 24;
	public int uvAnimationTileY = 1;
	public float framesPerSecond = 10f;

	private float uTime;
	
	// Use this for initialization
	void Start () {
		if(startRandom){
			uTime = Random.value*10;
		}
	}
	
	// Update is called once per frame
	void Update () {
		uTime += Time.deltaTime;
		
		// With 24×1 tiles at 10 fps, uTime 2.5 gives 25, which wraps to frame 1 at offset x 1/24.
		int index = Mathf.RoundToInt(uTime * framesPerSecond);
        index = index % (uvAnimationTileX * uvAnimationTileY);
 
        Vector2 size = new Vector2(1.0f / uvAnimationTileX, 1.0f / uvAnimationTileY);
 
        var uIndex = index % uvAnimationTileX;
        var vIndex = index / uvAnimationTileX;
 
        Vector2 offset = new Vector2(uIndex * size.x, 1.0f - size.y - vIndex * size.y);
 
        renderer.material.SetTextureOffset("_MainTex", offset);
        renderer.material.SetTextureScale("_MainTex", size);
	}
}
