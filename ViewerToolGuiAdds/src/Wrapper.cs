/*
 * Shows a Windows Forms open-file dialog limited to one extension and returns the chosen path, or
 * an empty string otherwise.
 */
using System.Windows.Forms;

namespace ViewerToolGuiAdds
{
	public class Wrapper
	{
		public Wrapper ()
		{
		}

		public string OpenWindowsFileDialog (string strTitle, string strExtName, string strExt)
		{
			OpenFileDialog fileDialog = new OpenFileDialog ();

			// For example, "Text files" and "txt" give the filter "Text files (*.txt)|*.txt",
			// where {1} fills both the label and the pattern.
			fileDialog.Filter = string.Format ("{0} (*.{1})|*.{1}", strExtName, strExt);
			fileDialog.RestoreDirectory = true;
			fileDialog.Title = strTitle;

			if (fileDialog.ShowDialog () == System.Windows.Forms.DialogResult.OK) {

				return fileDialog.FileName;

			}

			// This is also returned when the dialog closes with any result other than OK, such as
			// Cancel.
			return "";

		}	
	}
}
