/*
 * Draws a closed outline around Points with a LineRenderer, built once in Start. Each point is
 * pushed outward along its corner direction by Offset, optionally remapped through
 * DistortionFunction, and stored in local space. Later changes to Points or Offset are not picked
 * up.
 */
using System;
using System.Linq;

using UnityEngine;

public class ProceduralOutline : MonoBehaviour
{
    /// <summary>
    ///   <para>Material used for the outline</para>
    /// </summary>
    [Tooltip( "Material used for the outline" )]
    public Material Material;

    /// <summary>
    ///   <para>Thickness of outline strip</para>
    /// </summary>
    [Tooltip( "Thickness of outline strip" )]
    public float Thickness = 0.1f;

    /// <summary>
    ///   <para>List of points, clockwise ordered. Last point will be connected to first.</para>
    /// </summary>
    [Tooltip( "List of points, clockwise ordered. Last point will be connected to first." )]
    public System.Collections.Generic.List<Vector2> Points = new System.Collections.Generic.List<Vector2>();

    /// <summary>
    ///   <para>Offset of outline strip in vertex normal outside direction</para>
    /// </summary>
    [Tooltip( "Offset of outline strip in vertex normal outside direction" )]
    public float Offset;

    public Func<Vector3, Vector3> DistortionFunction;

    // Use this for initialization
    private void Start()
    {
        // Fewer than three points cannot form an outline, so nothing is created.
        if( this.Points.Count < 3 )
            return;

        var lineRenderer = GetComponent<LineRenderer>();
        if( lineRenderer == null )
            lineRenderer = this.gameObject.AddComponent<LineRenderer>();

        var newPoints = new System.Collections.Generic.List<Vector2>();
        for( var i = 0; i < this.Points.Count; i++ )
        {
            // Neighbours wrap around the list; adding Count before the modulo keeps i = 0 from
            // producing index -1.
            var prevPoint = this.Points[( i + this.Points.Count - 1 ) % this.Points.Count];
            var point = this.Points[i];
            var nextPoint = this.Points[( i + 1 ) % this.Points.Count];

            var isAToB = ( point - prevPoint ).normalized;
            var isBToC = ( nextPoint - point ).normalized;

            var cross = Vector3.Cross( isAToB, isBToC ).z;
            // The offset direction is the difference of the incoming and outgoing directions, and
            // the cross product's sign picks the outside. For a clockwise square (0,0), (0,1),
            // (1,1), (1,0), the corner (0,1) gets cross -1 and a normal of about (-0.71, 0.71).
            // Collinear points give a zero normal and are not offset.
            var normal = ( isAToB - isBToC ).normalized * ( cross < 0 ? 1 : -1 );

            newPoints.Add( this.Points[i] + normal * this.Offset );
        }

        // Repeating the first two points closes the loop with an overlapping segment, so the first
        // corner is joined like the others.
        newPoints.Add( newPoints[0] );
        newPoints.Add( newPoints[1] );

        lineRenderer.positionCount = newPoints.Count;

        if( DistortionFunction == null )
            lineRenderer.SetPositions( newPoints.Select( x => ( Vector3 )x ).ToArray() );
        else
            lineRenderer.SetPositions( newPoints.Select( x => DistortionFunction( x ) ).ToArray() );

        lineRenderer.material = this.Material;
        lineRenderer.startWidth = this.Thickness;
        lineRenderer.endWidth = this.Thickness;
        // Local space makes the outline follow the object's transform.
        lineRenderer.useWorldSpace = false;
    } //End of Start(void)
}
