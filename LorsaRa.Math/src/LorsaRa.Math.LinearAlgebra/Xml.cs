using System;
using System.Globalization;
using System.Linq;
using System.Xml;
using LorsaRa.Common.XML;

namespace LorsaRa.Math.LinearAlgebra
{
    /// <summary>
    /// The two stored forms of the components of vectors, sizes and matrices: invariant text
    /// ("1 2 3", documents before version 4) and base64 of the doubles (version 4 on).
    /// </summary>
    internal static class XmlComponents
    {
        public static double[] ReadText(XmlReader xmlReader) =>
            xmlReader.ReadElementContentAsString().Split(new[] { ' ', ';', ',', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();

        public static double[] ReadBinary(XmlReader xmlReader)
        {
            var bytes = Convert.FromBase64String(xmlReader.ReadElementContentAsString().Trim());
            var values = new double[bytes.Length / sizeof(double)];
            Buffer.BlockCopy(bytes, 0, values, 0, values.Length * sizeof(double));
            return values;
        }

        public static void WriteText(XmlWriter xmlWriter, params double[] values) =>
            xmlWriter.WriteString(string.Join(" ", values.Select(v => v.ToString("R", CultureInfo.InvariantCulture))));

        public static void WriteBinary(XmlWriter xmlWriter, params double[] values)
        {
            var bytes = new byte[values.Length * sizeof(double)];
            Buffer.BlockCopy(values, 0, bytes, 0, bytes.Length);
            xmlWriter.WriteString(Convert.ToBase64String(bytes));
        }

        /// <summary>Writes binary from document version 4 on, text before.</summary>
        public static void Write(IWriter writer, XmlWriter xmlWriter, params double[] values)
        {
            if (writer == null || writer.Version >= 4)
            {
                WriteBinary(xmlWriter, values);
            }
            else
            {
                WriteText(xmlWriter, values);
            }
        }
    }

    public partial struct Vector2
    {
        /// <summary>Reads a vector stored as text.</summary>
        public class XmlParser : IXmlParser
        {
            public object Parse(IReader reader, XmlReader xmlReader)
            {
                var v = XmlComponents.ReadText(xmlReader);
                return new Vector2(v[0], v[1]);
            }
        }

        /// <summary>Reads a vector stored as base64 of its doubles.</summary>
        public class BinnaryXmlParser : IXmlParser
        {
            public object Parse(IReader reader, XmlReader xmlReader)
            {
                var v = XmlComponents.ReadBinary(xmlReader);
                return new Vector2(v[0], v[1]);
            }
        }

        /// <summary>Writes a vector in the form of the writer's document version.</summary>
        public static void XmlWrite(IWriter writer, XmlWriter xmlWriter, object value)
        {
            var v = (Vector2)value;
            XmlComponents.Write(writer, xmlWriter, v.X1, v.X2);
        }
    }

    public partial struct Vector3
    {
        /// <summary>Reads a vector stored as text.</summary>
        public class XmlParser : IXmlParser
        {
            public object Parse(IReader reader, XmlReader xmlReader)
            {
                var v = XmlComponents.ReadText(xmlReader);
                return new Vector3(v[0], v[1], v[2]);
            }
        }

        /// <summary>Reads a vector stored as base64 of its doubles.</summary>
        public class BinnaryXmlParser : IXmlParser
        {
            public object Parse(IReader reader, XmlReader xmlReader)
            {
                var v = XmlComponents.ReadBinary(xmlReader);
                return new Vector3(v[0], v[1], v[2]);
            }
        }

        /// <summary>Writes a vector in the form of the writer's document version.</summary>
        public static void XmlWrite(IWriter writer, XmlWriter xmlWriter, object value)
        {
            var v = (Vector3)value;
            XmlComponents.Write(writer, xmlWriter, v.X1, v.X2, v.X3);
        }
    }

    public partial struct Vector4
    {
        /// <summary>Reads a vector stored as text.</summary>
        public class XmlParser : IXmlParser
        {
            public object Parse(IReader reader, XmlReader xmlReader)
            {
                var v = XmlComponents.ReadText(xmlReader);
                return new Vector4(v[0], v[1], v[2], v[3]);
            }
        }

        /// <summary>Reads a vector stored as base64 of its doubles.</summary>
        public class BinnaryXmlParser : IXmlParser
        {
            public object Parse(IReader reader, XmlReader xmlReader)
            {
                var v = XmlComponents.ReadBinary(xmlReader);
                return new Vector4(v[0], v[1], v[2], v[3]);
            }
        }

        /// <summary>Writes a vector in the form of the writer's document version.</summary>
        public static void XmlWrite(IWriter writer, XmlWriter xmlWriter, object value)
        {
            var v = (Vector4)value;
            XmlComponents.Write(writer, xmlWriter, v.X1, v.X2, v.X3, v.X4);
        }
    }

    public partial struct Size2
    {
        /// <summary>Reads a size stored as text.</summary>
        public class XmlParser : IXmlParser
        {
            public object Parse(IReader reader, XmlReader xmlReader)
            {
                var v = XmlComponents.ReadText(xmlReader);
                return new Size2(v[0], v[1]);
            }
        }

        /// <summary>Reads a size stored as base64 of its doubles.</summary>
        public class XmlBinnaryParser : IXmlParser
        {
            public object Parse(IReader reader, XmlReader xmlReader)
            {
                var v = XmlComponents.ReadBinary(xmlReader);
                return new Size2(v[0], v[1]);
            }
        }

        /// <summary>Writes a size in the form of the writer's document version.</summary>
        public static void XmlWrite(IWriter writer, XmlWriter xmlWriter, object value)
        {
            var v = (Size2)value;
            XmlComponents.Write(writer, xmlWriter, v.Width, v.Height);
        }
    }

    public partial struct Size3
    {
        /// <summary>Reads a size stored as text.</summary>
        public class XmlParser : IXmlParser
        {
            public object Parse(IReader reader, XmlReader xmlReader)
            {
                var v = XmlComponents.ReadText(xmlReader);
                return new Size3(v[0], v[1], v[2]);
            }
        }

        /// <summary>Reads a size stored as base64 of its doubles.</summary>
        public class XmlBinnaryParser : IXmlParser
        {
            public object Parse(IReader reader, XmlReader xmlReader)
            {
                var v = XmlComponents.ReadBinary(xmlReader);
                return new Size3(v[0], v[1], v[2]);
            }
        }

        /// <summary>Writes a size in the form of the writer's document version.</summary>
        public static void XmlWrite(IWriter writer, XmlWriter xmlWriter, object value)
        {
            var v = (Size3)value;
            XmlComponents.Write(writer, xmlWriter, v.Width, v.Height, v.Depth);
        }
    }

    public partial class MatrixD3
    {
        /// <summary>Reads the sixteen cells stored as text, row by row.</summary>
        public class XmlParser : IXmlParser
        {
            public object Parse(IReader reader, XmlReader xmlReader) => new MatrixD3(XmlComponents.ReadText(xmlReader));
        }

        /// <summary>Writes the sixteen cells as text, row by row.</summary>
        public static void XmlWrite(IWriter writer, XmlWriter xmlWriter, object value) => XmlComponents.WriteText(xmlWriter, ((MatrixD3)value)._m);
    }

    public partial class MatrixD2
    {
        /// <summary>Reads the nine cells stored as text, row by row.</summary>
        public class XmlParser : IXmlParser
        {
            public object Parse(IReader reader, XmlReader xmlReader) => new MatrixD2(XmlComponents.ReadText(xmlReader));
        }

        /// <summary>Writes the nine cells as text, row by row.</summary>
        public static void XmlWrite(IWriter writer, XmlWriter xmlWriter, object value) => XmlComponents.WriteText(xmlWriter, ((MatrixD2)value)._m);
    }
}
