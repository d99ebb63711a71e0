/*
 * Builds and edits float heightmaps for terrain generation. LevelGenerator fills a matrix from a
 * level, TextureGenerator adds a texture's red channel, and NoiseGenerator writes fractal noise
 * sampled at world positions. GlenGenerator scatters points at low ground, blends the terrain
 * toward each point's height with noisy round stamps, and returns a bedrock and an additional
 * layer. BaseGenerator's ToData overloads then pass one or two of these matrices, with the
 * generator's type byte, to a Data object.
 */
using UnityEngine;


namespace Voxeland
{
[System.Serializable]
public class BaseGenerator
{
	public bool active = true;
	/// <summary>
	/// Byte passed to Data by each ToData overload.
	/// </summary>
	public byte type = 1;

	public BaseGenerator() {}

	/// <summary>
	/// MaxHeightmap runs first with the type byte, then ClampHeightmap runs on the same matrix;
	/// both get the same margins.
	/// </summary>
	public void ToData( Data data, Matrix2<float> height, int margins = 0 )
	{
		data.MaxHeightmap( height, type, margins );
		data.ClampHeightmap( height, margins );
	}

	/// <summary>
	/// The clamp matrix goes to ClampExtrudeHeightmap before the add matrix goes to AddHeightmap,
	/// which is the only call that gets the type byte.
	/// </summary>
	public void ToData( Data data, Matrix2<float> clamp, Matrix2<float> add, int margins = 0 )
	{
		data.ClampExtrudeHeightmap( clamp, margins );
		data.AddHeightmap( add, type, margins );
	}
}


[System.Serializable]
public class LevelGenerator : BaseGenerator
{
	public int level = 1;

	public LevelGenerator() {}

	public void Generate( Matrix2<float> heights )
	{
		// Reset gets level+1, so level 1 passes 2.
		heights.Reset( level+1 );
	}
}


[System.Serializable]
public class TextureGenerator : BaseGenerator
{
	public Texture2D texture = null;
	public float scale = 255;

	
	public TextureGenerator() { active = false; }
	
	
	public void Generate( Matrix2<float> heights )
	{
		// With no texture assigned, heights stay unchanged.
		if (texture == null) return;

		Color[] pixels = texture.GetPixels();
		for (int x=0; x<texture.width; x++)
			for (int y=0; y<texture.height; y++)
			{
				// Texture pixels that fall outside the matrix are skipped, so a texture larger
				// than the matrix is cropped.
				if ( !heights.CheckInRange( x, y )) continue;

				Color color = pixels[ y * texture.width + x ];
				
				// The red channel lies in 0..1, so with the default scale 255 a full red pixel
				// raises the height by 255.
				heights[ x, y ] += color.r * scale;
			}
	}
}


[System.Serializable]
public class NoiseGenerator : BaseGenerator
{
	public int seed = 12345;
	public float amount = 300;
	public float size = 500;
	public float detail = 0.55f;
	public float uplift = 0.8f;
	public float ruffle = 1;

	public NoiseGenerator() {}
	
	
	public void Generate( Matrix2<float> heights )
	{
		// The matrix offsets are passed as the shift, so noise is sampled at world coordinates and
		// lines up across neighbouring matrices.
		Generate( heights.array, heights.sizeX, heights.sizeZ, heights.offsetX, heights.offsetZ );
	}


	public void Generate( float[] heights, int sizeX, int sizeZ, int shiftX, int shiftZ )
	{
		for (int x=0; x<sizeX; x++)
			for (int z=0; z<sizeZ; z++)
			{
				float h = Noise.Fractal( x + shiftX, z + shiftZ, size, detail );
				// uplift lowers the baseline by 1-uplift: with fractal 0.5, uplift 0.8 and amount
				// 300, h = (0.5-0.2)*300 = 90.
				h = (h - (1-uplift)) * amount;
				// The ruffle term is keyed on local x and z and the constant 781, not on the
				// shift.
				h += Noise.Random( x, z, 781 ) * ruffle;
				
				heights[ z * sizeX + x ] = h;
			}
	}
}


[System.Serializable]
public class GlenGenerator : BaseGenerator
{
	public float fallof = 0;
	public int seed = 123;
	public int glenNum = 4;
	public float minRadius = 30;
	public float maxRadius = 80;
	public float opacity = 0.9f;
	public float fallofNoiseSize = 133;
	public float depth = 10;

	public GlenGenerator() {}

	public static Matrix2<float> BrushStamp( int posX, int posZ, float radius, float fallof = 0.5f, float noiseSize = 100 )
	{
		// The side is 2*(int)radius+1, so radius 67.5 gives 135. Offsets start at -radius so that
		// the loops run over coordinates relative to the centre.
		Matrix2<float> result = new Matrix2<float>( (int)radius*2+1, (int)radius*2+1 );
		result.offsetX = -(int)radius;
		result.offsetZ = -(int)radius;
		
		for (int x=result.offsetX; x<result.offsetX+result.sizeX; x++)
			for (int z=result.offsetZ; z<result.sizeZ+result.offsetZ; z++)
			{
				float noise = Noise.Fractal( x + posX, z + posZ, noiseSize, 0.5f );

				noise = Mathf.Clamp01( noise );

				float dist = Mathf.Sqrt( x*x + z*z ) / radius;		

				dist = 1-dist;

				// Values at or inside the (1-fallof) share of the radius reach 1: with fallof 0.5
				// and a relative distance of 0.25, (1-0.25)/0.5 = 1.5 clamps to 1.
				dist = Mathf.Clamp01( dist / (1-fallof) );
				
				noise *= 1.5f;
				dist = Mathf.Pow( dist, noise );
				dist = 3 * dist * dist - 2*dist*dist*dist;

				result[x,z] = Mathf.Clamp01( dist );
			}

		// Because the side is odd, sizeX/2 equals (int)radius, so the stamp is recentred on posX,
		// posZ in world coordinates.
		result.offsetX = posX - result.sizeX/2;
		result.offsetZ = posZ - result.sizeZ/2;

		return result;
	}


	public float GetBoundaryFactor( int x, int z, Matrix2<float> matrix, float dist, int margins = 10 )
	{
		// val is the distance from the cell to the nearest edge of the matrix.
		float val = Mathf.Min( Mathf.Min(x-matrix.offsetX, z-matrix.offsetZ), Mathf.Min( matrix.offsetX+matrix.sizeX-x, matrix.offsetZ+matrix.sizeZ-z) );

		val -= margins;
		// Cells inside the margins get 0 and cells beyond margins+dist get 1; in between the
		// factor is smoothstepped. With margins 10, dist 50 and an edge distance of 35, val is 25,
		// giving 0.5.
		if (val < 0) return 0;
		
		if (val >= dist) return 1;
		
		float aVal = val / dist;
		
		aVal = 3*aVal*aVal - 2*aVal*aVal*aVal;
		
		return aVal;
	}


	//Reduce additional values by height bumps
	public void ResetHeightByBumps( Matrix2<float> heights, Matrix2<float> additional )
	{
		// The outer ring is skipped because each cell is compared with its four neighbours.
		for (int x = heights.offsetX+1; x < heights.offsetX+heights.sizeX-1; x++)
			for (int z = heights.offsetZ+1; z < heights.offsetZ+heights.sizeZ-1; z++)
			{
				heights.SetPos( x, z );
				
				float current = heights.current;

				float brush = 0;

				brush += Mathf.Max( 0, current - heights.prevX );
				brush += Mathf.Max( 0, current - heights.nextX );
				brush += Mathf.Max( 0, current - heights.prevZ );
				brush += Mathf.Max( 0, current - heights.nextZ );
				

				additional[x,z] = Mathf.Max( 0, additional[x,z] - brush );
				// A combined rise of more than 1.25 above the neighbours removes the additional
				// value entirely.
				if (brush > 1.25f) additional[x,z] = 0;
			}
	}


	/// <summary>
	/// For each point, candidateNum random positions are drawn inside the margins. The lowest
	/// candidate that lies at least minDist from all earlier points wins. Unity's global
	/// Random.value is used.
	/// </summary>
	public Vector3[] Scatter( int num, Matrix2<float> heights, float minDist, float margins = 0, int candidateNum = 1500 )
	{
		Vector3[] result = new Vector3[num];

		for (int n=0; n<num; n++)
		{
			float[] candidateDists = new float[candidateNum];
			Vector3[] candidates = new Vector3[candidateNum];

			for (int i=0; i<candidateNum; i++)
			{
								
				float x = heights.offsetX + margins + 1 + Random.value * (heights.sizeX-margins*2-2);
				float z = heights.offsetZ + margins + 1 + Random.value * (heights.sizeZ-margins*2-2);

				// For the first point the distance stays 1000000, whose square root is 1000, so
				// any minDist up to 1000 accepts every candidate.
				float dist = 1000000; //a very big number

				for (int j = 0; j<n; j++)
				{
					float curDist = (x-result[j].x)*(x-result[j].x) + (z-result[j].z)*(z-result[j].z);
					if (curDist < dist) dist = curDist; 
				}

				// Height is read at the truncated integer position.
				candidates[i] = new Vector3( x, heights[(int)x, (int)z], z );
				candidateDists[i] = Mathf.Sqrt( dist );
			}

			float curMinPrio = 1000000;
			int curMinPrioIndex = -1;
			for (int i=0; i<candidateNum; i++)
			{
				if (candidateDists[i] < minDist) continue;

				if (candidates[i].y < curMinPrio) 
				{
					curMinPrio = candidates[i].y;
					curMinPrioIndex = i;
				}
			}

			if (curMinPrioIndex == -1) //too small minDist? then take the fartherst point.
			{
				 float curFarthest = 0;
				for (int i=0; i<candidateNum; i++)
				{
					if (candidateDists[i] > curFarthest) 
					{
						curFarthest = candidateDists[i];
						curMinPrioIndex = i;
					}
				}
			}

			result[n] = candidates[curMinPrioIndex];
		}


		return result;
	}


	public void Generate( Matrix2<float> heights, out Matrix2<float> bedrock, out Matrix2<float> additional, int margins = 10 )
	{
		bedrock = new Matrix2<float>( heights );
		additional = new Matrix2<float>( heights );

		// minDist is 1.1*maxRadius, and the margin maxRadius/2+margins keeps the centres away from
		// the matrix edges.
		Vector3[] scatterResult = Scatter( glenNum, heights, maxRadius*1.1f, maxRadius/2 + margins );


		float minHeight = 100000;
		float maxHeight = 0;
		for (int i=0; i<scatterResult.Length; i++) 
		{
			if (scatterResult[i].y > maxHeight) 
				maxHeight = scatterResult[i].y;
			if (scatterResult[i].y < minHeight) 
				minHeight = scatterResult[i].y;
		}


		for (int i=0; i<scatterResult.Length; i++)
		{
			// The lowest glen gets factor 0 and maxRadius. With heights 20 to 60, a glen at 30
			// gets factor 0.25 and radius 30*0.25 + 80*0.75 = 67.5. Glens all at one height are
			// all the lowest.
			float factor = maxHeight > minHeight ? (scatterResult[i].y - minHeight) / (maxHeight - minHeight) : 0;
			float radius = minRadius * factor + maxRadius * (1-factor);


			Matrix2<float> stamp = BrushStamp( (int)scatterResult[i].x, (int)scatterResult[i].z, radius, fallof, fallofNoiseSize );
			
			for (int x=stamp.offsetX; x<stamp.offsetX+stamp.sizeX; x++)
				for (int z=stamp.offsetZ; z<stamp.offsetZ+stamp.sizeZ; z++)
				{
					if (!heights.CheckInRange( x, z )) continue;
						

					float curVal = heights[x,z];
					// The stamp is scaled by opacity in place, so both the blend and the
					// additional depth use the reduced value.
					stamp[x,z] *= opacity;
					//using (stamp, 1-stamp)
					float lower = scatterResult[i].y*stamp[x,z] + curVal * (1-stamp[x,z]);

					// The fixed distance of 50 fades the glen effect to nothing near the matrix
					// edges.
					float boundaryFactor = GetBoundaryFactor( x, z, heights, 50, margins );
					lower = lower*boundaryFactor + curVal*(1-boundaryFactor);
					
					heights[x,z] = lower;
					
					// Where glens overlap, additional keeps the largest depth.
					additional[x,z] = Mathf.Max( additional[x,z], stamp[x,z] * depth * boundaryFactor );
				}
		}

		// Runs after all stamps are applied, so the bumps are measured on the final heights.
		ResetHeightByBumps( heights, additional );

		for (int x=0; x<heights.array.Length; x++)
		{
			// bedrock is heights minus additional, element by element over the heights array.
			bedrock.array[x] = heights.array[x] - additional.array[x];
		}
	}
}



}
