using System;
using System.Windows.Forms;

namespace Licenses
{
	static class Program
	{
		/// <summary>
		/// Windows Forms needs a single-threaded apartment on the UI thread. The command-line
		/// arguments are passed to the form unchanged.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			Application.Run(new FormLicenses(args));
		}
	}
}
