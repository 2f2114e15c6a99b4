using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using TelneVo.Library;
using TelneVo.Library.GUI;
using TelneVo.Setup;

namespace TelneVo;

/// <summary>
/// Converts device data kept as plain DataSet XML (tables as elements, schema optional) into a
/// data file the program loads: the same tables written with their schema. A source without a
/// header table is refused.
/// </summary>
public class ConvertDataForm : TelneVoFormBase
{
    private readonly TextBox m_TextBoxSource = new TextBox { Dock = DockStyle.Top, Name = "m_TextBoxSource" };
    private readonly TextBox m_TextBoxTarget = new TextBox { Dock = DockStyle.Top, Name = "m_TextBoxTarget" };

    public ConvertDataForm()
    {
        var convert = new LookAndFeel.ADIButton { Text = "Convert", Dock = DockStyle.Right, Name = "m_ButtonConvert" };
        var browseSource = new LookAndFeel.ADIButton { Text = "Source...", Dock = DockStyle.Left };
        var browseTarget = new LookAndFeel.ADIButton { Text = "Target...", Dock = DockStyle.Left };
        var buttons = new Panel { Dock = DockStyle.Bottom, Height = 30 };

        buttons.Controls.Add(convert);
        buttons.Controls.Add(browseTarget);
        buttons.Controls.Add(browseSource);

        browseSource.Click += (_sender, _e) => browse(m_TextBoxSource, new OpenFileDialog { Filter = "XML or data files (*.xml;*.DAT)|*.xml;*.DAT|All files (*.*)|*.*" });
        browseTarget.Click += (_sender, _e) => browse(m_TextBoxTarget, new SaveFileDialog { Filter = DataFileDescriptor.DataSetXml.FileFilter, OverwritePrompt = true });
        convert.Click += (_sender, _e) => Convert();

        this.Text = "Convert Data";
        this.ClientSize = new Size(420, 90);
        this.Padding = new Padding(8);
        this.Controls.Add(m_TextBoxTarget);
        this.Controls.Add(m_TextBoxSource);
        this.Controls.Add(buttons);
    }

    /// <summary>
    /// Reads the source and writes its tables with schema to the target; the outcome or the error
    /// is shown in a box.
    /// </summary>
    private void Convert()
    {
        var source = m_TextBoxSource.Text;
        var target = m_TextBoxTarget.Text;

        try
        {
            using (var dataset = new DataSet())
            {
                dataset.ReadXml(source);

                if (dataset.Tables[DataLoad.HeaderTableName] == null)
                {
                    throw Exceptions.New<FormatException>("\"{0}\" has no {1} table.", Path.GetFileName(source), DataLoad.HeaderTableName);
                }

                dataset.WriteXml(target, XmlWriteMode.WriteSchema);
            }

            InfoMsgBox.Show(this, "Conversion is completed successfully.", Text, Path.GetFileName(target) + " is written.");
        }
        catch (Exception ex)
        {
            ErrMsgBox.Show(this, ex, Text);
        }
    }

    private void browse(TextBox box, FileDialog dialog)
    {
        using (dialog)
        {
            dialog.FileName = box.Text;

            if (dialog.ShowDialog(this) == DialogResult.OK) box.Text = dialog.FileName;
        }
    }
}
