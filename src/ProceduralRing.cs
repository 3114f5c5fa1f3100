/*
 * Draws a circle of Radius in the local XZ plane with a LineRenderer that Start creates and fills.
 * Update rebuilds the points when Radius moves by more than 0.01 and applies Thickness every
 * frame. Enabling or disabling this component toggles the renderer, and updateRadius just sets
 * Radius.
 */
using System;

using UnityEngine;

using Random = System.Random;

public class ProceduralRing : MonoBehaviour
{
    /// <summary>
    ///   <para>Radius used e.g. in animations, the 'base' radius</para>
    /// </summary>
    [Tooltip( "Radius used e.g. in animations, the 'base' radius" )]
    public float ReferenceRadius = 1f;

    /// <summary>
    ///   <para>Current radius of ring</para>
    /// </summary>
    [Tooltip( "Current radius of ring" )]
    public float Radius = 1f;

    /// <summary>
    ///   <para>Current thickness of ring</para>
    /// </summary>
    [Tooltip( "Current thickness of ring" )]
    public float Thickness = 0.1f;

    /// <summary>
    ///   <para>Current color of ring</para>
    /// </summary>
    [Tooltip( "Current color of ring" )]
    public Color Color = Color.white;

    /// <summary>
    /// 48 segments; the renderer holds 49 positions because the last one repeats the first at angle
    /// 2π.
    /// </summary>
    private const int outlineQuality = 48;
    private       float prevRadius   = 0.1f;
    private       LineRenderer lineRenderer;

    private void OnEnable()
    {
        var line = GetComponent<LineRenderer>();

        // On the first enable, OnEnable runs before Start has added the renderer, so the lookup
        // can find nothing.
        if( line != null )
            line.enabled = true;
    }

    private void OnDisable()
    {
        var line = GetComponent<LineRenderer>();

        if( line != null )
            line.enabled = false;
    }

    private void Start()
    {
        lineRenderer = this.gameObject.AddComponent<LineRenderer>();
        lineRenderer.positionCount = outlineQuality + 1;

        for( var i = 0; i < ( outlineQuality + 1 ); i++ )
        {
            // i = 0 gives angle 0 and the point (0, 0, Radius); i = 12 gives π/2 and the point
            // (Radius, 0, 0).
            var angle = ( ( float )i / ( float )outlineQuality ) * Mathf.PI * 2f;

            var x = Mathf.Sin( angle );
            var y = Mathf.Cos( angle );

            lineRenderer.SetPosition( i, new Vector3( x, 0, y ) * Radius );
        }

        lineRenderer.material = new Material( Shader.Find( "Unlit/ColorOnly" ) );
        // This starting width is replaced by Thickness on the first Update.
        lineRenderer.widthMultiplier = 0.1f;
        lineRenderer.useWorldSpace = false;

        // Centres the ring on its parent.
        transform.localPosition = new Vector3( 0, 0, 0 );
    }

    private void Update()
    {
        // Changes of 0.01 or less are ignored until they add up, which avoids rewriting 49
        // positions for tiny changes.
        if( Mathf.Abs( Radius - prevRadius ) > 0.01 )
        {
            prevRadius = Radius;

            for( var i = 0; i < ( outlineQuality + 1 ); i++ )
            {
                var angle = ( ( float )i / ( float )outlineQuality ) * Mathf.PI * 2f;

                var x = Mathf.Sin( angle );
                var y = Mathf.Cos( angle );

                lineRenderer.SetPosition( i, new Vector3( x, 0, y ) * Radius );
            }
        }

        lineRenderer.widthMultiplier = Thickness;
    }

    public void updateRadius( float value )
    {
        Radius = value;
    }
}
