using System;

namespace ProdigyCaptureTrayApplication.Model;

/// <summary>
/// Where received capture blocks go. OnDatabytesReceived takes each block; OnFileChanged tells the
/// number of a finished capture file.
/// </summary>
public class CaptureDataToFile
{
    public Action<int> OnFileChanged;
    public Action<byte[]> OnDatabytesReceived;

    public string FilePath { get; set; }

    public void Stop()
    {
    }
}
