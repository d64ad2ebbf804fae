/*
 * Serializes a Quaternion as four floats named x, y, z and w, and rebuilds one from them, for any
 * formatter that is given this surrogate. SetObjectData fills an unboxed copy and returns it,
 * because the boxed struct passed in is not changed in place.
 */
using System.Runtime.Serialization;
using UnityEngine;

public class QuaternionSerializationSurrogate : ISerializationSurrogate
{
    public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
    {
        Quaternion q = (Quaternion)obj;
        info.AddValue("x", q.x);
        info.AddValue("y", q.y);
        info.AddValue("z", q.z);
        info.AddValue("w", q.w);
    }

    public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
    {
        Quaternion q = (Quaternion)obj;
        q.x = info.GetSingle("x");
        q.y = info.GetSingle("y");
        q.z = info.GetSingle("z");
        q.w = info.GetSingle("w");
        return q;
    }
}
