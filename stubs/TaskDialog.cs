// Stand-in for the task dialog library, on Windows Forms.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum TaskDialogStandardIcon { Error }
    public enum TaskDialogExpandedDetailsLocation { ExpandFooter }
    public enum TaskDialogResult { CustomButtonClicked }

    public class TaskDialogCommandLink : Button
    {
        public TaskDialogCommandLink(string name, string text, string instruction)
        {
            Name = name;
            Text = text + "\n" + instruction;
            AutoSize = true;
        }
    }

    public class TaskDialog : IDisposable
    {
        private readonly Form _form = new Form { AutoSize = true };

        public IntPtr OwnerWindowHandle;
        public string Caption, InstructionText, Text, DetailsExpandedText;
        public TaskDialogStandardIcon Icon;
        public TaskDialogExpandedDetailsLocation ExpansionMode;
        public readonly List<TaskDialogCommandLink> Controls = new List<TaskDialogCommandLink>();

        public void Show()
        {
            Label Label(string text) => new Label { Text = text, AutoSize = true };
            var panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true };
            // Icon is ignored and the error icon is always drawn, unlike the library, which shows
            // the chosen icon.
            panel.Controls.AddRange(new Control[] { new PictureBox { Image = SystemIcons.Error.ToBitmap() }, Label(InstructionText), Label(Text) });
            panel.Controls.AddRange(Controls.ToArray());
            panel.Controls.Add(Label(DetailsExpandedText));
            _form.Text = Caption;
            _form.Controls.Add(panel);
            _form.ShowDialog(Control.FromHandle(OwnerWindowHandle));
        }

        /// <summary>
        /// The result is dropped; the library's Show returns it.
        /// </summary>
        public void Close(TaskDialogResult result) => _form.Close();

        public void Dispose() => _form.Dispose();
    }
}
