using System;
using System.IO;

namespace ProdigyCaptureTrayApplication.Model;

/// <summary>
/// Where received capture blocks go. Calling OnDatabytesReceived with a block writes it to
/// sPMIdata{n}.dat in FilePath (n from 1, BlocksPerFile blocks a file) and then runs the handlers
/// added to it; OnFileChanged tells the number of each finished file. Setting FilePath starts
/// again at file 1; after Stop blocks are not written until FilePath is set again.
/// </summary>
public class CaptureDataToFile
{
    public const int BlocksPerFile = 32;

    public Action<int> OnFileChanged;
    public Action<byte[]> OnDatabytesReceived;

    private readonly object m_Lock = new object();
    private string m_FilePath;
    private FileStream m_File;
    private int m_FileNumber;
    private int m_BlocksInFile;
    private bool m_IsStopped;

    public CaptureDataToFile()
    {
        OnDatabytesReceived = Write;
    }

    public string FilePath
    {
        get { return m_FilePath; }
        set
        {
            lock (m_Lock)
            {
                CloseFile();
                m_FilePath = value;
                m_FileNumber = 0;
                m_IsStopped = false;
            }
        }
    }

    /// <summary>
    /// Closes the file being written and tells its number.
    /// </summary>
    public void Stop()
    {
        int finished;
        lock (m_Lock)
        {
            finished = CloseFile();
            m_IsStopped = true;
        }
        if (finished > 0)
            OnFileChanged?.Invoke(finished);
    }

    private void Write(byte[] block)
    {
        int finished = 0;
        lock (m_Lock)
        {
            if (string.IsNullOrEmpty(m_FilePath) || m_IsStopped)
                return;
            if (m_File == null)
            {
                m_FileNumber++;
                m_File = File.Create(Path.Combine(m_FilePath, "sPMIdata" + m_FileNumber + ".dat"));
            }
            m_File.Write(block, 0, block.Length);
            if (++m_BlocksInFile == BlocksPerFile)
                finished = CloseFile();
        }
        if (finished > 0)
            OnFileChanged?.Invoke(finished);
    }

    /// <summary>
    /// Returns the number of the file closed, 0 when none was open.
    /// </summary>
    private int CloseFile()
    {
        if (m_File == null)
            return 0;
        m_File.Dispose();
        m_File = null;
        m_BlocksInFile = 0;
        return m_FileNumber;
    }
}
