/*
 * Serialization surrogate that writes a Rectangle2D as six int values and rebuilds a new instance
 * from them.
 */
using System;
using System.Runtime.Serialization;
using GalsaNia.Core.Game;

internal sealed class Rectangle2DSerializationSurrogate : ISerializationSurrogate
{
    // Method called to serialize a Rectangle2D object
    public void GetObjectData(Object obj, SerializationInfo info, StreamingContext context)
    {
        var rect = (Rectangle2D)obj;

        // The keys are case-sensitive and must match the reads in SetObjectData.
        info.AddValue("X", rect.X);
        info.AddValue("Y", rect.Y);
        info.AddValue("Z", rect.Z);
        info.AddValue("Width", rect.Width);
        info.AddValue("Height", rect.Height);
        info.AddValue("Depth", rect.Depth);
    }

    // Method called to deserialize a Rectangle2D object
    public Object SetObjectData(Object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
    {
        // Each value is unboxed as an int, so the stored values must be ints.
        var rectX = (int)info.GetValue("X", typeof(int));
        var rectY = (int)info.GetValue("Y", typeof(int));
        var rectZ = (int)info.GetValue("Z", typeof(int));
        var rectWidth = (int)info.GetValue("Width", typeof(int));
        var rectHeight = (int)info.GetValue("Height", typeof(int));
        var rectDepth = (int)info.GetValue("Depth", typeof(int));

        // The constructor order is x, y, width, height, z, depth, which differs from the stored
        // key order. Reordering these arguments would swap dimensions without any error.
        Rectangle2D rect = new Rectangle2D(rectX, rectY, rectWidth, rectHeight, rectZ, rectDepth);

        return rect;
    }
}
