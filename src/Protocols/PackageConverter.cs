/*
 * ObjectToPackage and PackageToObject both walk the same cached field list, so the bytes are
 * written and read in the same order. WriteValue and ReadValue recurse through enums, arrays and
 * nested classes, and a nested class goes back through WriteFields or ReadFields. The field cache
 * is shared between calls and is guarded by a lock.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Protocols
{
    /// <summary>
    /// Writes and reads a message body: the public instance fields of the message, except HProtocol's
    /// msgID and index (they are in the frame header), base class first, each class in declaration
    /// order. bool/byte 1 byte, short 2, int/float 4, long/double 8 (little-endian), enum as its
    /// underlying type, string as an int byte count and UTF-8 bytes, array as an int count and its
    /// elements, any other class as its own fields in the same way (null is written as a new one).
    /// </summary>
    public static class PackageConverter
    {
        /// <summary>
        /// Ordered field lists, keyed by concrete type and built once per type.
        /// </summary>
        private static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();

        public static void ObjectToPackage(HProtocol data, ByteBuffer buffer)
        {
            // The runtime type is used, so a subclass passed in as HProtocol still writes all of
            // its own fields.
            WriteFields(data, data.GetType(), buffer);
        }

        public static object PackageToObject(ByteBuffer buffer, Type type)
        {
            // The type needs a public parameterless constructor, because ReadFields creates it
            // with Activator.CreateInstance.
            return ReadFields(type, buffer);
        }

        private static FieldInfo[] GetFields(Type type)
        {
            lock (s_fields)
            {
                FieldInfo[] fields;
                if (!s_fields.TryGetValue(type, out fields))
                {
                    // Collects the class chain, putting each base type in front of the last one
                    // added; for B deriving from A, which derives from HProtocol, the chain is A
                    // then B.
                    List<Type> chain = new List<Type>();
                    // The walk stops at HProtocol or object, so their fields are never packed.
                    for (Type t = type; t != null && t != typeof(HProtocol) && t != typeof(object); t = t.BaseType)
                    {
                        chain.Insert(0, t);
                    }
                    List<FieldInfo> list = new List<FieldInfo>();
                    foreach (Type t in chain)
                    {
                        // DeclaredOnly keeps inherited fields from being listed twice, because
                        // each class in the chain is visited on its own.
                        FieldInfo[] declared = t.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                        // Reflection does not promise any field order, so sorting by metadata
                        // token gives declaration order within one class.
                        Array.Sort(declared, (a, b) => a.MetadataToken.CompareTo(b.MetadataToken));
                        list.AddRange(declared);
                    }
                    fields = list.ToArray();
                    // The list is stored only once it is complete, and still inside the lock.
                    s_fields[type] = fields;
                }
                return fields;
            }
        }

        private static void WriteFields(object obj, Type type, ByteBuffer buffer)
        {
            foreach (FieldInfo field in GetFields(type))
            {
                WriteValue(field.GetValue(obj), field.FieldType, buffer);
            }
        }

        private static object ReadFields(Type type, ByteBuffer buffer)
        {
            // Any field that is not packed keeps the value its constructor gives it.
            object obj = Activator.CreateInstance(type);
            foreach (FieldInfo field in GetFields(type))
            {
                field.SetValue(obj, ReadValue(field.FieldType, buffer));
            }
            return obj;
        }

        private static void WriteValue(object value, Type type, ByteBuffer buffer)
        {
            if (type.IsEnum)
            {
                Type underlying = Enum.GetUnderlyingType(type);
                // The boxed enum becomes its underlying integer, so an enum backed by byte takes
                // one byte.
                WriteValue(Convert.ChangeType(value, underlying), underlying, buffer);
            }
            else if (type == typeof(bool)) buffer.WriteBool((bool)value);
            else if (type == typeof(byte)) buffer.WriteByte((byte)value);
            else if (type == typeof(short)) buffer.WriteShort((short)value);
            else if (type == typeof(int)) buffer.WriteInt((int)value);
            else if (type == typeof(long)) buffer.WriteLong((long)value);
            else if (type == typeof(float)) buffer.WriteFloat((float)value);
            else if (type == typeof(double)) buffer.WriteDouble((double)value);
            else if (type == typeof(string)) buffer.WriteString((string)value);
            else if (type.IsArray)
            {
                Array array = (Array)value;
                Type element = type.GetElementType();
                // A null array is written as count 0, and it reads back as an empty array, not
                // null.
                int count = array == null ? 0 : array.Length;
                buffer.WriteInt(count);
                for (int i = 0; i < count; i++)
                {
                    WriteValue(array.GetValue(i), element, buffer);
                }
            }
            else if (type.IsClass)
            {
                // String and arrays are classes too, so their checks must come before this one. A
                // null object writes a new instance's default fields, which keeps the reader's
                // byte count in step.
                WriteFields(value ?? Activator.CreateInstance(type), type, buffer);
            }
            else
            {
                // Structs other than the listed primitives, such as char or uint, end up here.
                throw new NotSupportedException("Cannot pack a field of type " + type);
            }
        }

        private static object ReadValue(Type type, ByteBuffer buffer)
        {
            // Reads the underlying integer, then turns it back into the enum type.
            if (type.IsEnum) return Enum.ToObject(type, ReadValue(Enum.GetUnderlyingType(type), buffer));
            if (type == typeof(bool)) return buffer.ReadBool();
            if (type == typeof(byte)) return buffer.ReadByte();
            if (type == typeof(short)) return buffer.ReadShort();
            if (type == typeof(int)) return buffer.ReadInt();
            if (type == typeof(long)) return buffer.ReadLong();
            if (type == typeof(float)) return buffer.ReadFloat();
            if (type == typeof(double)) return buffer.ReadDouble();
            if (type == typeof(string)) return buffer.ReadString();
            if (type.IsArray)
            {
                int count = buffer.ReadInt();
                // A negative count is rejected before Array.CreateInstance is called.
                if (count < 0)
                {
                    throw new System.IO.InvalidDataException("Bad array length " + count);
                }
                Type element = type.GetElementType();
                Array array = Array.CreateInstance(element, count);
                for (int i = 0; i < count; i++)
                {
                    array.SetValue(ReadValue(element, buffer), i);
                }
                return array;
            }
            // A nested class is read into a newly created instance, field by field.
            if (type.IsClass) return ReadFields(type, buffer);
            throw new NotSupportedException("Cannot unpack a field of type " + type);
        }
    }
}
