/*
 * Draws a Rect with immediate-mode GL after the camera this component sits on finishes rendering.
 * It draws a solid border of lineThickness around the Rect, then a translucent fill, all on the
 * horizontal plane at heightLevel, with rectangle x and y mapped to world X and Z. Awake stores
 * the component in a static field, and Start disables it, so nothing draws until some caller
 * enables it again.
 */
using System.Collections.Generic;
using UnityEngine;

public class RectangleRenderer : MonoBehaviour
{
    public Rect rectangle = new Rect(0, 0, 24, 24);
    public float heightLevel = 3.0f;
    public float lineThickness = 3f;
    public Color color = Color.red;
    public float centerAlpha = 0.2f;
    /// <summary>
    /// Holds whichever instance ran Awake most recently.
    /// </summary>
    public static RectangleRenderer instace;

    private Material lineMaterial;

    private void Awake(){
        instace=this;
    }

    // Use this for initialization
    void Start()
    {
        CreateLineMaterial();
        this.enabled=false;
    }

    void CreateLineMaterial()
    {
        if( !lineMaterial )
        {
            // Builds a material from inline shader source with alpha blending, no depth writes and
            // no culling. Vertex colors are bound, so GL.Color values, alpha included, reach the
            // screen.
            lineMaterial = new Material( "Shader \"Lines/Colored Blended\" {" +
                                            "SubShader { Tags { \"Queue\" = \"Transparent\" \"RenderType\"=\"Transparent\"}" +
                                            "Pass { " +
                                            "BindChannels { Bind \"vertex\", vertex Bind \"color\", color }" +
                                            " Blend SrcAlpha OneMinusSrcAlpha " +
                                            "ZWrite Off Cull Off Fog { Mode Off }" +
                                            "} } }" );
            // Hidden flags keep the material and shader out of the hierarchy and stop them from
            // being saved.
            lineMaterial.hideFlags = HideFlags.HideAndDontSave;
            lineMaterial.shader.hideFlags = HideFlags.HideAndDontSave;
        }
    }



    void OnPostRender()
    {
        GL.PushMatrix();
        lineMaterial.SetPass(0);

        // Clears only depth, so the quads draw over everything already rendered; the color
        // argument has no effect because color is not cleared.
        GL.Clear(true, false, Color.white);

        // Each Draw call emits four vertices, forming one quad. The border is drawn in full color
        // first, then the center in the same color with centerAlpha.
        GL.Begin(GL.QUADS);
        GL.Color(color);


        DrawTopSide();
        DrawBottomSide();
        DrawLeftSide();
        DrawRightSide();

        Color centerColor = color;
        centerColor.a = centerAlpha;
        GL.Color(centerColor);

        DrawCenter();
        GL.End();
        GL.PopMatrix();
    }

    void DrawCenter(){
        GL.Vertex3(rectangle.x, heightLevel, rectangle.y);
        GL.Vertex3(rectangle.xMax, heightLevel, rectangle.y);
        GL.Vertex3(rectangle.xMax, heightLevel, rectangle.yMax);
        GL.Vertex3(rectangle.x, heightLevel, rectangle.yMax);

    }

    /// <summary>
    /// Extends outward from the low-y edge and slants its ends diagonally so adjacent sides meet at
    /// mitered corners. With rect (0,0,24,24) and thickness 3, it spans (0,0), (24,0), (27,-3) and
    /// (-3,-3).
    /// </summary>
    void DrawTopSide(){
        GL.Vertex3(rectangle.x, heightLevel, rectangle.y);
        GL.Vertex3(rectangle.xMax, heightLevel, rectangle.y);
        GL.Vertex3(rectangle.xMax + lineThickness, heightLevel, rectangle.y - lineThickness);
        GL.Vertex3(rectangle.x - lineThickness, heightLevel, rectangle.y - lineThickness);
    }

    /// <summary>
    /// Mirrors the top side on the high-y edge, extending toward +Z.
    /// </summary>
    void DrawBottomSide(){
        GL.Vertex3(rectangle.x, heightLevel, rectangle.yMax);
        GL.Vertex3(rectangle.xMax, heightLevel, rectangle.yMax);
        GL.Vertex3(rectangle.xMax + lineThickness, heightLevel, rectangle.yMax + lineThickness);
        GL.Vertex3(rectangle.x - lineThickness, heightLevel, rectangle.yMax + lineThickness);
    }

    /// <summary>
    /// Extends from the low-x edge toward -X and reaches the same outer corners as the top and
    /// bottom sides.
    /// </summary>
    void DrawLeftSide(){
        GL.Vertex3(rectangle.x, heightLevel, rectangle.y);
        GL.Vertex3(rectangle.x, heightLevel, rectangle.yMax);
        GL.Vertex3(rectangle.x - lineThickness, heightLevel, rectangle.yMax + lineThickness);
        GL.Vertex3(rectangle.x - lineThickness, heightLevel, rectangle.y - lineThickness);
    }

    /// <summary>
    /// Extends from the high-x edge toward +X, which closes the frame.
    /// </summary>
    void DrawRightSide(){
        GL.Vertex3(rectangle.xMax, heightLevel, rectangle.y);
        GL.Vertex3(rectangle.xMax, heightLevel, rectangle.yMax);

        GL.Vertex3(rectangle.xMax + lineThickness, heightLevel, rectangle.yMax + lineThickness);
        GL.Vertex3(rectangle.xMax + lineThickness, heightLevel, rectangle.y - lineThickness);
    }
}
