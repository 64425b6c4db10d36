/*
 * Writes a plain-text tree of an object to a TextWriter by reflection. Value types and strings
 * become name:value lines; other objects become a braced block holding their elements or their
 * public instance fields, each level indented one more space.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace MyDumper
{
    public class Dumper
    {
        private static void WriteIndent(int indent, TextWriter writer)
        {
            for (int i = 0; i < indent; i++)
            {
                writer.Write(" ");
            }
        }

        private static void WriteValue(object o, string name, int indent, TextWriter writer)
        {
            WriteIndent(indent, writer);
            writer.Write(name + ":");
            // Leaf output is whatever ToString returns for the value.
            writer.Write(o.ToString());
            writer.Write("\n");
        }

        public static void WriteObject(object o, string name, int indent, TextWriter writer)
        {
            // Null values, including null fields, produce no line at all.
            if (o == null)
            {
                return;
            }

            // Strings are tested before the IEnumerable check below, so a string prints as one
            // value rather than one entry per character.
            if (o is ValueType || o is string)
            {
                WriteValue(o, name, indent + 1, writer);
            }
            else
            {
                WriteIndent(indent, writer);
                writer.Write(name + ":{\n");

                IEnumerable ie = o as IEnumerable;
                if (ie != null) {
                    foreach (object elem in ie) {
                        // Elements reuse the collection's name: an int list named Items at indent
                        // 0 prints "Items:{", then "  Items:1" per element, then "}".
                        WriteObject(elem, name, indent + 1, writer);
                    }
                }
                else {
                    MemberInfo[] members = o.GetType().GetMembers(BindingFlags.Public | BindingFlags.Instance);
                    foreach (MemberInfo mi in members)
                    {
                        // GetMembers also returns properties and methods, but only fields pass
                        // this cast, so properties never appear in the dump.
                        FieldInfo fi = mi as FieldInfo;
                        if (fi != null)
                        {
                            object value = fi.GetValue(o);
                            WriteObject(value, fi.Name, indent + 1, writer);
                        }
                    }
                }

                WriteIndent(indent, writer);
                writer.Write("}\n");
            }
        }
    }
}
