/*
 * Serialization surrogate for Cell that stores its three coordinates as ints. Deserialization
 * ignores the passed object and returns what Cell.GetCell yields for those coordinates.
 */
using System;
using System.Runtime.Serialization;
using GalsaNia.Core.Game;
using Newtonsoft.Json.Linq;

internal sealed class CellSerializationSurrogate : ISerializationSurrogate
{
    // Method called to serialize a Cell object
    public void GetObjectData(Object obj, SerializationInfo info, StreamingContext context)
    {
        var cell = (Cell)obj;

        // The key names must match the ones read back in SetObjectData.
        info.AddValue("x", cell.X);
        info.AddValue("y", cell.Y);
        info.AddValue("z", cell.Z);
    }

    // Method called to deserialize a Cell object
    public Object SetObjectData(Object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
    {
        var x = (int)info.GetValue("x", typeof(int));
        var y = (int)info.GetValue("y", typeof(int));
        var z = (int)info.GetValue("z", typeof(int));

        // Callers must use the returned Cell, since the incoming object is never filled.
        Cell cell = Cell.GetCell(x, y, z);
        return cell;
    }
}
