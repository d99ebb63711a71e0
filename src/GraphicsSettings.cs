/*
 * Applies terrain, shadow and anisotropic-filtering settings once in Awake. Quality levels 1 to 5
 * come from PlayerPrefs, or from the inspector fields when OverRideLoaded is set. The results go
 * into public static fields, and SetGraphics maps each level to concrete settings. A level outside
 * 1 to 5 leaves the matching settings unchanged.
 */
using UnityEngine;

public class GraphicsSettings : MonoBehaviour {
	
	public bool OverRideLoaded=false;
	
	/// <summary>
	/// animationResolution and CharacterLOD hold multipliers from ConvertToDecimal, while the other
	/// statics hold raw levels.
	/// </summary>
	public static float animationResolution=1;
	public static float CharacterLOD=1;
	
	public Terrain terrain;
	public static int TerrainQuality;
	
	public static int ShadowQual=4;
	
	public static int PostQuality;
	
	public float AnimationResolution=1;
	public float characterLOD=4f;
	public int terrainQuality=4;
	public int shadowQual=4;
	public int postQuality;
	
	void Awake(){
		
		
		
		if(OverRideLoaded==false){
			// PlayerPrefs stores ints, and the default level 4 converts to 1.0. TQ, Post and Shad
			// fall back to the statics' current values, so ShadowQual defaults to 4 and the others
			// to 0, which SetGraphics ignores.
			float AniRes=PlayerPrefs.GetInt("CA",4);
			float AniResFloat=ConvertToDecimal(AniRes);
			AnimationResolution=AniResFloat;
			animationResolution=AnimationResolution;
			
			float CLOD=PlayerPrefs.GetInt("CD",4);
			float CLODFloat=ConvertToDecimal(CLOD);
			CharacterLOD=CLODFloat;
			
			TerrainQuality=PlayerPrefs.GetInt("TQ",TerrainQuality);
			PostQuality=PlayerPrefs.GetInt("Post",PostQuality);
			ShadowQual=PlayerPrefs.GetInt("Shad",ShadowQual);
		}
		
		// On the override path characterLOD goes through ConvertToDecimal, and animationResolution
		// keeps its current value.
		if(OverRideLoaded==true){
			CharacterLOD=ConvertToDecimal(characterLOD);
			TerrainQuality=terrainQuality;
			ShadowQual=shadowQual;
			PostQuality=postQuality;
		}
		
		
		SetGraphics();	
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	/// <summary>
	/// Maps levels 1 to 5 to 0.3, 0.6, 0.8, 1.0 and 1.5. Any other value is returned unchanged, so
	/// 7 gives 7 and 2.5 gives 2.5.
	/// </summary>
	public float ConvertToDecimal(float inp){
		float f=inp;
		if(f==1)
			inp=0.3f;
		if(f==2)
			inp=0.6f;
		if(f==3)
			inp=0.8f;
		if(f==4)
			inp=1.0f;
		if(f==5)
			inp=1.5f;
		return inp;
	}
	
	void SetGraphics(){
		
		
		// Higher terrain levels lower heightmapPixelError from 30 to 4 and push billboard and
		// detail distances out. terrain must be assigned whenever TerrainQuality is 1 to 5.
		if(TerrainQuality==1){
			terrain.heightmapPixelError=30;
			
			terrain.treeBillboardDistance=10;
			terrain.detailObjectDistance=0;
		}
		if(TerrainQuality==2){
			terrain.heightmapPixelError=20;
			
			terrain.treeBillboardDistance=30;
			terrain.detailObjectDistance=10;
		}
		if(TerrainQuality==3){
			terrain.heightmapPixelError=16;
			
			terrain.treeBillboardDistance=60;
			terrain.detailObjectDistance=50;
		}
		if(TerrainQuality==4){
			terrain.heightmapPixelError=10;
			
			terrain.treeBillboardDistance=100;
			terrain.detailObjectDistance=100;
		}
		if(TerrainQuality==5){
			terrain.heightmapPixelError=4;
			
			terrain.treeBillboardDistance=200;
			terrain.detailObjectDistance=150;
		}
		
		// Level 1 disables shadows. Levels 2 to 5 raise the shadow distance from 60 to 250 and use
		// more cascades and higher resolution.
		if(ShadowQual==1){
			QualitySettings.shadows=ShadowQuality.Disable;
		}
		if(ShadowQual==2){
			QualitySettings.shadows=ShadowQuality.All;
			QualitySettings.shadowDistance=60;
			QualitySettings.shadowCascades=1;
			QualitySettings.shadowResolution=ShadowResolution.Low;
		}
		if(ShadowQual==3){
			QualitySettings.shadows=ShadowQuality.All;
			QualitySettings.shadowDistance=100;
			QualitySettings.shadowCascades=1;
			QualitySettings.shadowResolution=ShadowResolution.High;
		}
		if(ShadowQual==4){
			QualitySettings.shadows=ShadowQuality.All;
			QualitySettings.shadowDistance=200;
			QualitySettings.shadowCascades=2;
			QualitySettings.shadowResolution=ShadowResolution.VeryHigh;
		}
		if(ShadowQual==5){
			QualitySettings.shadows=ShadowQuality.All;
			QualitySettings.shadowDistance=250;
			QualitySettings.shadowCascades=2;
			QualitySettings.shadowResolution=ShadowResolution.VeryHigh;
		}
		
		// PostQuality only sets anisotropic filtering: off at levels 1 and 2, forced on at 3 to 5.
		if(PostQuality==1){
			QualitySettings.anisotropicFiltering=AnisotropicFiltering.Disable;
			
		}
		if(PostQuality==2){
			QualitySettings.anisotropicFiltering=AnisotropicFiltering.Disable;
		}
		if(PostQuality==3){
			QualitySettings.anisotropicFiltering=AnisotropicFiltering.ForceEnable;
		}
		if(PostQuality==4){
			QualitySettings.anisotropicFiltering=AnisotropicFiltering.ForceEnable;
		}
		if(PostQuality==5){
			QualitySettings.anisotropicFiltering=AnisotropicFiltering.ForceEnable;
		}
	}
}
