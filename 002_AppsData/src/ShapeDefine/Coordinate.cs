/*
 * Represents a coordinate system for drawing. The origin is the base center, and the X and Y axis
 * directions are separate vectors stored as float pairs and exposed as Points through
 * ICoordinateShape.
 */
using Dorderix.Xml;
using VMControls.RenderInterface;
using System.Windows;

namespace Apps.Data.ShapeDefine
{
    /// <summary>
    ///  坐标系表征
    /// </summary>
    public class Coordinate : Shape, ICoordinateShape
    {
        public float CoorDXVecX;
        public float CoorDXVecY;

        public float CoorDYVecX;
        public float CoorDYVecY;


        public System.Windows.Point CenterPoint => new System.Windows.Point(CenterX, CenterY);

        public System.Windows.Point VectorX => new System.Windows.Point(CoorDXVecX, CoorDXVecY);


        public System.Windows.Point VectorY => new System.Windows.Point(CoorDYVecX, CoorDYVecY);

    }
}
