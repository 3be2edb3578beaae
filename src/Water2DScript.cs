/*
 * Simulates an animated 2D water surface as a row of spring nodes and draws it as a mesh. Start
 * builds the mesh once from the bounds, giving each segment between two nodes a thin surface strip
 * and a body quad that reaches down to bottomY. FixedUpdate moves the node heights using a spring
 * toward topY, a sine driver and spreading between neighbours. Update then copies those heights
 * into the cached vertex array every frame. Rise is started from the first FixedUpdate and sends a
 * larger wave in from the left edge.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Water2DScript : MonoBehaviour
{
	/// <summary>
	/// Scratch buffers for one spreading pass: mLeftDeltas[i] is what node i passes to node i-1,
	/// and mRightDeltas[i] is what it passes to node i+1.
	/// </summary>
	private float[] mLeftDeltas;
	private float[] mRightDeltas;
	private MeshFilter mMeshFilter;
	/// <summary>
	/// Copy of the mesh vertices taken in Start; Update rewrites it in the same order of eight
	/// vertices per segment.
	/// </summary>
	private Vector3[] mVertices;
	
	/// <summary>
	/// SPRING_CONSTANT pulls nodes back toward topY, SPRING_DAMPING scales the velocity part of
	/// that correction, WATER_SPREAD is the share of a height difference passed to a neighbour in
	/// each pass, and URATIO turns world x into texture u.
	/// </summary>
	public float SPRING_CONSTANT = 0.035f;
	public float SPRING_DAMPING = 0.095f;
	public float WATER_SPREAD = 0.1f;
	public float URATIO = 0.2f;
	
	/// <summary>
	/// leftX and rightX are read only in Start. topY is read as the rest height on every
	/// FixedUpdate and bottomY as the floor on every Update, so later changes to those two still
	/// take effect.
	/// </summary>
	public float leftX = -4.5f;
	public float rightX = 4.5f;
	public float bottomY = -11f;
	public float topY = -11;
	
	/// <summary>
	/// Height of the surface strip below the wave line, and the slice of texture v (from 1 down to
	/// 0.8) that it maps to.
	/// </summary>
	private float transitOffsetY = 0.5f;
	private float transitUVOffsetY = 0.2f;
	
	/// <summary>
	/// One node per segment edge, so 19 nodes for 18 segments; x never changes after Start, while y
	/// and the matching velocity entry do.
	/// </summary>
	private List<Vector2> mNodePosList = new List<Vector2>();
	private List<float> mNodeVelocityList = new List<float>();
	
	/// <summary>
	/// While true, FixedUpdate overwrites the velocity of every third node with a sine; Rise clears
	/// this flag for a while.
	/// </summary>
	private bool mNormalStatus = true;
	
	/// <summary>
	/// One-shot flag, so Rise starts on the first FixedUpdate only.
	/// </summary>
	private bool mStartRise = true;
	
	private string m_strGuidEffectName = string.Empty;

    /// <summary>
    /// Mesh x positions and initial heights follow these values only if this runs before Start
    /// builds the mesh.
    /// </summary>
    public void initWaterArea(float fLeftx, float fRightx, float fBottomy, float fTopy)
    {
        leftX = fLeftx;
        rightX = fRightx;
        bottomY = fBottomy;
        topY = fTopy;

    }

	/// <summary>
	/// Sets fixed guide bounds. topY becomes 30 for "guide_bottle" and 225 for "guide_bear"; for
	/// any other name topY keeps its current value.
	/// </summary>
	public void setGuidEffectParam(string strGuidEffectName)
	{
		m_strGuidEffectName = strGuidEffectName;
		
		leftX = -125.0f;
		rightX = 135.0f;
		bottomY = 30f;

		if( strGuidEffectName == "guide_bottle" )
		{
			topY = 30;
		}
		else if( strGuidEffectName == "guide_bear" )
		{
			topY = 225.0f;
		}
		else
		{

		}
	}

	/// <summary>
	/// Sets the rest height back to 30, the value that "guide_bottle" uses.
	/// </summary>
	public void resetGuideWaterTop()
	{
		topY = 30;
    }

	public void setGuideWaterTop(float fTopy)
	{
		topY = fTopy;
	}

	public void setWaterTop(float fTopy)
	{
		topY = fTopy - 0.03f;
		bottomY = topY - 26;
	}
	
	// Use this for initialization
	void Start () 
	{
		float zPos = transform.position.z;
		
		mMeshFilter = GetComponent<MeshFilter>();
		
		MeshBuilder builder = new MeshBuilder();
		
		// 18 segments give 19 nodes and 144 vertices. With the default bounds, unitWidth is 9 / 18
		// = 0.5.
		int xSize = 18;
		
		float unitWidth = (rightX - leftX) / xSize;
		
		// generate nodes
		for (int i = 0; i <= xSize; i++)
		{
			mNodePosList.Add(new Vector2(leftX + unitWidth * i, topY));
			
			// leftmost node will move first, serving as a wave generator
			if (i == 0)
			{
				mNodeVelocityList.Add (1);
			}
			else
			{
				mNodeVelocityList.Add (0);
			}
		}
		
		mLeftDeltas = new float[mNodePosList.Count];
		mRightDeltas = new float[mNodePosList.Count];
		
		for (int i = 0; i < xSize; i++)
		{
			//生成水面mesh
			builder.Vertices.Add(new Vector3(leftX + unitWidth * i, topY, zPos));
			builder.Vertices.Add(new Vector3(leftX + unitWidth * (i+1), topY, zPos));
			builder.Vertices.Add(new Vector3(leftX + unitWidth * (i+1), topY - transitOffsetY, zPos));
			builder.Vertices.Add(new Vector3(leftX + unitWidth * i, topY - transitOffsetY, zPos));
			
			// u follows world x times URATIO, so the texture tiles across the water; v runs from 1
			// at the wave line to 0.8 at the bottom of the strip, and the body continues down to
			// 0.
			builder.UVs.Add(new Vector2((leftX + unitWidth * i) * URATIO, 1));
			builder.UVs.Add(new Vector2((leftX + unitWidth * (i+1)) * URATIO, 1));
			builder.UVs.Add(new Vector2((leftX + unitWidth * (i+1)) * URATIO, 1 - transitUVOffsetY));
			builder.UVs.Add(new Vector2((leftX + unitWidth * i) * URATIO, 1 - transitUVOffsetY));
			
			// Index of the first of the four vertices just added; triangles 0-1-2 and 0-2-3 cover
			// that quad.
			int vCount = builder.Vertices.Count - 4;
			builder.AddTriangle(vCount + 0, vCount + 1, vCount + 2);
			builder.AddTriangle(vCount + 0, vCount + 2, vCount + 3);
			
			//生成水体mesh
			builder.Vertices.Add(new Vector3(leftX + unitWidth * i, topY - transitOffsetY, zPos));
			builder.Vertices.Add(new Vector3(leftX + unitWidth * (i+1), topY - transitOffsetY, zPos));
			builder.Vertices.Add(new Vector3(leftX + unitWidth * (i+1), bottomY, zPos));
			builder.Vertices.Add(new Vector3(leftX + unitWidth * i, bottomY, zPos));
			
			builder.UVs.Add(new Vector2((leftX + unitWidth * i) * URATIO, 1 - transitUVOffsetY));
			builder.UVs.Add(new Vector2((leftX + unitWidth * (i+1)) * URATIO, 1 - transitUVOffsetY));
			builder.UVs.Add(new Vector2((leftX + unitWidth * (i+1)) * URATIO, 0));
			builder.UVs.Add(new Vector2((leftX + unitWidth * i) * URATIO, 0));
			
			vCount = builder.Vertices.Count - 4;
			builder.AddTriangle(vCount + 0, vCount + 1, vCount + 2);
			builder.AddTriangle(vCount + 0, vCount + 2, vCount + 3);
		}
		
		mMeshFilter.mesh = builder.CreateMesh();
		mMeshFilter.mesh.RecalculateBounds();			
		// Update depends on this exact vertex order when it writes positions back.
		mVertices = mMeshFilter.mesh.vertices;
	}
	
	void FixedUpdate()
	{
		if (mStartRise == true) 
		{
			StartCoroutine( Rise() );
			
			mStartRise = false;
		}

		if( mNormalStatus == true )
		{
			int index = 0;
			
            // Drives nodes 0, 3, …, 18 (seven nodes), with the phase shifted by about a quarter of
            // pi per driven node. A divisor in [120, 160] keeps each velocity within about 1/120.
            // Node 0 is overwritten on every step, so Rise's kick survives only while
            // mNormalStatus is false.
            for( int i = 0 ; i < mNodePosList.Count; i+=3 )
            {
                float randomPeriod = Random.Range(120.0f, 160.0f);

                mNodeVelocityList[i] = Mathf.Sin(Time.time * 4.0f + index * 3.14f / 4.0f ) / randomPeriod;

                index++;
            }
		}
		
		for (int i = 0; i < mNodePosList.Count; i++) 
		{
			// Position moves by the old velocity, then the velocity gains -deltaY; for example, a
			// node at rest 1 unit above topY gets a velocity of -0.035.
			float deltaY = SPRING_CONSTANT * (mNodePosList[i].y - topY) + mNodeVelocityList[i] * SPRING_DAMPING;
			float acceleration = -deltaY;
			
			mNodePosList[i] += new Vector2(0, mNodeVelocityList[i]);
			
			mNodeVelocityList[i] += acceleration;
		}
		
		// Eight spreading passes. The first loop measures each pull from unchanged heights and
		// adds it to neighbour velocities, and the second loop applies it to their heights. For
		// example, a node 0.2 above its left neighbour adds 0.02 to that neighbour's velocity and
		// height.
		for (int j = 0; j < 8; j++) 
		{
			for (int i = 0; i < mNodePosList.Count; i++) 
			{
				if (i > 0) 
				{
					mLeftDeltas[i] = WATER_SPREAD * (mNodePosList[i].y - mNodePosList[i - 1].y);
					mNodeVelocityList[i - 1] += mLeftDeltas[i];
				}
				
				if (i < mNodePosList.Count - 1) 
				{
					mRightDeltas[i] = WATER_SPREAD * (mNodePosList[i].y - mNodePosList[i+1].y);
					mNodeVelocityList[i + 1] += mRightDeltas[i];
				}
			}
			
			for (int i = 0; i < mNodePosList.Count; i++) 
			{
				if (i > 0) 
				{
					mNodePosList[i-1] += new Vector2(0, mLeftDeltas[i]);
				}
				
				if (i < mNodePosList.Count - 1) 
				{
					mNodePosList[i + 1] += new Vector2(0, mRightDeltas[i]);
				}
			}
		}
	}
	
	void Update()
	{
		float zPos = transform.position.z;
		
        // update mesh's vertices
		Mesh mesh = mMeshFilter.mesh;
		int vertexCount = 0;
		// Rebuilds eight vertices per segment in Start's order; the bottom pair uses bottomY as it
		// is now, and the UVs from Start are left as they were.
		for (int i = 0; i < mNodePosList.Count - 1; i++)
		{			
			mVertices[vertexCount + 0] = new Vector3(mNodePosList[i+0].x, mNodePosList[i+0].y, zPos);
			mVertices[vertexCount + 1] = new Vector3(mNodePosList[i+1].x, mNodePosList[i+1].y, zPos);
			mVertices[vertexCount + 2] = new Vector3(mNodePosList[i+1].x, mNodePosList[i+1].y - transitOffsetY, zPos);
			mVertices[vertexCount + 3] = new Vector3(mNodePosList[i+0].x, mNodePosList[i+0].y - transitOffsetY, zPos);
			
			mVertices[vertexCount + 4] = new Vector3(mNodePosList[i+0].x, mNodePosList[i+0].y - transitOffsetY, zPos);
			mVertices[vertexCount + 5] = new Vector3(mNodePosList[i+1].x, mNodePosList[i+1].y - transitOffsetY, zPos);
			mVertices[vertexCount + 6] = new Vector3(mNodePosList[i+1].x, bottomY, zPos);
			mVertices[vertexCount + 7] = new Vector3(mNodePosList[i+0].x, bottomY, zPos);
			
			vertexCount += 8;
		}
		
		// Assigning the array back is what moves the mesh; the bounds are then recomputed to fit
		// the moved vertices.
		mesh.vertices = mVertices;
		mesh.RecalculateBounds();
	}
	
	/// <summary>
	/// Pauses the sine driver, sets node 0's velocity to 2 so spreading carries a wave across, and
	/// restores the driver after 1.2 seconds of scaled time.
	/// </summary>
	public IEnumerator Rise()
	{
		mNormalStatus = false;
		
		mNodeVelocityList[ 0 ] = 2.0f;
		
		yield return new WaitForSeconds(1.2f);

		mNormalStatus = true;
		
		yield break;
	}
}
