using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using TelneVo.Library;

namespace TelneVo.Setup;

/// <summary>
/// A kind of device data file the program reads: its type name, as ProgramOpts.DataFileType
/// stores it, and its open-file filter. The one kind is a System.Data DataSet written as XML with
/// its schema (DataSet.WriteXml with XmlWriteMode.WriteSchema), saved as *.DAT.
/// </summary>
public sealed class DataFileDescriptor
{
    public static readonly DataFileDescriptor DataSetXml = new DataFileDescriptor("DAT", "Device Data File (*.DAT)|*.DAT");

    /// <summary>
    /// Every kind, in the order of FileFilters.
    /// </summary>
    public static IEnumerable<DataFileDescriptor> AllDescriptors { get { return new[] { DataSetXml }; } }

    public static IEnumerable<string> FileFilters { get { return AllDescriptors.Select(_descriptor => _descriptor.FileFilter); } }

    public string Type { get; private set; }
    public string FileFilter { get; private set; }

    private DataFileDescriptor(string type, string fileFilter)
    {
        Type = type;
        FileFilter = fileFilter;
    }

    public override string ToString()
    {
        return Type;
    }

    /// <summary>
    /// The kind named type, without regard to case; no type means the default kind. An unknown
    /// type throws NotSupportedException.
    /// </summary>
    public static DataFileDescriptor MatchType(string type)
    {
        if (type.IsNotMeaningful())
            return DataSetXml;
        var descriptor = AllDescriptors.SingleOrDefault(_descriptor => _descriptor.Type.InsensitivelyEquals(type.Trim()));
        if (descriptor == null)
            throw Exceptions.New<NotSupportedException>("\"{0}\" is not a data file type.", type);
        return descriptor;
    }

    /// <summary>
    /// The kind of the file at path, told from its start: an XML document whose root holds a
    /// schema. Any other file throws FormatException.
    /// </summary>
    public static DataFileDescriptor MatchFileHeader(string path)
    {
        try
        {
            using (var reader = XmlReader.Create(path, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit }))
            {
                reader.MoveToContent();
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        if (reader.LocalName == "schema")
                            return DataSetXml;
                        break;
                    }
                }
            }
        }
        catch (XmlException)
        {
        }
        throw Exceptions.New<FormatException>("\"{0}\" is not a data file.", Path.GetFileName(path));
    }
}
